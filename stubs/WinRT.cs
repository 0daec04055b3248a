// Stand-ins for the CsWinRT attributes on LoginPage and the type they name (CsWinRT output is
// not served here); they carry no behaviour.
namespace WinRT
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class WinRTExposedTypeAttribute : Attribute
    {
        public WinRTExposedTypeAttribute(Type winrtExposedTypeDetails) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WinRTRuntimeClassNameAttribute : Attribute
    {
        public WinRTRuntimeClassNameAttribute(string runtimeClassName) { }
    }
}

namespace WinRT.GalraTiaVtableClasses
{
    public sealed class GalraTia_Views_ModelDetailsPopupWinRTTypeDetails { }
}
