using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;

namespace GalraTia.GalraTia_XamlTypeInfo
{
    internal delegate void Setter(Object instance, Object value); 
    internal delegate Object Getter(Object instance); 
    internal delegate Object CreateFromStringMethod(String args); 
    internal delegate Object Activator(); 
    internal delegate Object BoxInstanceMethod(Object instance); 
    internal delegate void AddToCollection(Object instance, Object item); 
    internal delegate void AddToDictionary(Object instance, Object key, Object item); 
}
