using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using GalraTia.Views;
namespace GalraTia.Pages
{
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Pages\\LoginPage.xaml")]
    [global::WinRT.WinRTExposedType(typeof(global::WinRT.GalraTiaVtableClasses.GalraTia_Views_ModelDetailsPopupWinRTTypeDetails))]
    [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.Data.INotifyPropertyChanged")]
    public class LoginPage : ContentPage
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private Entry emailEntry;

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private Entry passwordEntry;

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private Label errorLabel;
        public LoginPage()
        {
            // Must run before any handler touches emailEntry, passwordEntry or errorLabel, since
            // it assigns them.
            this.InitializeComponent();
        }

        /// <summary>
        /// Only an exact match on the trimmed email and the untrimmed password of the account the
        /// settings GALRATIA_LOGIN_EMAIL and GALRATIA_LOGIN_PASSWORD name passes; with either
        /// setting unset, or a null email, nothing matches, so the error label shows.
        /// </summary>
        private void OnLoginClicked(object sender, EventArgs e)
        {
            string email = emailEntry.Text?.Trim();
            string password = passwordEntry.Text;
            string accountEmail = Environment.GetEnvironmentVariable("GALRATIA_LOGIN_EMAIL");
            string accountPassword = Environment.GetEnvironmentVariable("GALRATIA_LOGIN_PASSWORD");

            if (!string.IsNullOrEmpty(accountEmail) && !string.IsNullOrEmpty(accountPassword) && email == accountEmail && password == accountPassword)
            {
                // Replacing MainPage swaps the whole root, so the login page is not left on a back
                // stack.
                Application.Current.MainPage = new GalraTia.Views.MainPage();
            }
            else
            {
                errorLabel.Text = "Invalid login credentials.";
                errorLabel.IsVisible = true;
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [MemberNotNull(nameof(emailEntry))]
        [MemberNotNull(nameof(passwordEntry))]
        [MemberNotNull(nameof(errorLabel))]
        private void InitializeComponent()
        {
            var __internalref0 = new global::Microsoft.Maui.Controls.Label();
            var __internalref1 = new global::Microsoft.Maui.Controls.Entry();
            var __internalref2 = new global::Microsoft.Maui.Controls.Entry();
            var __internalref3 = new global::Microsoft.Maui.Controls.Label();
            var __internalref4 = new global::Microsoft.Maui.Controls.Button();
            var __internalref5 = new global::Microsoft.Maui.Controls.VerticalStackLayout();
            var __that = this;
            global::Microsoft.Maui.Controls.Internals.INameScope __namescope = (global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this)) ?? new global::Microsoft.Maui.Controls.Internals.NameScope();
            global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, __namescope);
            ((global::Microsoft.Maui.Controls.Element)__internalref5).transientNamescope = __namescope;
            ((global::Microsoft.Maui.Controls.Element)__internalref0).transientNamescope = __namescope;
            ((global::Microsoft.Maui.Controls.Element)__internalref1).transientNamescope = __namescope;
            ((global::Microsoft.Maui.Controls.Internals.INameScope)__namescope).RegisterName("emailEntry", (object)__internalref1);
            if (((global::Microsoft.Maui.Controls.Element)__internalref1).StyleId is null)
                            ((global::Microsoft.Maui.Controls.Element)__internalref1).StyleId = "emailEntry";
            ((global::Microsoft.Maui.Controls.Element)__internalref2).transientNamescope = __namescope;
            ((global::Microsoft.Maui.Controls.Internals.INameScope)__namescope).RegisterName("passwordEntry", (object)__internalref2);
            if (((global::Microsoft.Maui.Controls.Element)__internalref2).StyleId is null)
                            ((global::Microsoft.Maui.Controls.Element)__internalref2).StyleId = "passwordEntry";
            ((global::Microsoft.Maui.Controls.Element)__internalref3).transientNamescope = __namescope;
            ((global::Microsoft.Maui.Controls.Internals.INameScope)__namescope).RegisterName("errorLabel", (object)__internalref3);
            if (((global::Microsoft.Maui.Controls.Element)__internalref3).StyleId is null)
                            ((global::Microsoft.Maui.Controls.Element)__internalref3).StyleId = "errorLabel";
            ((global::Microsoft.Maui.Controls.Element)__internalref4).transientNamescope = __namescope;
            __that.emailEntry = __internalref1;
            __that.passwordEntry = __internalref2;
            __that.errorLabel = __internalref3;
            __that.SetValue(global::Microsoft.Maui.Controls.Page.TitleProperty, "Login");
            __internalref5.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(30));
            __internalref5.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 20.0);
            __internalref0.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Login");
            __internalref0.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 24.0);
            __internalref0.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            __internalref5.Children.Add((global::Microsoft.Maui.IView)__internalref0);
            __internalref1.SetValue(global::Microsoft.Maui.Controls.Entry.PlaceholderProperty, "Email");
            __internalref5.Children.Add((global::Microsoft.Maui.IView)__internalref1);
            __internalref2.SetValue(global::Microsoft.Maui.Controls.Entry.PlaceholderProperty, "Password");
            __internalref2.SetValue(global::Microsoft.Maui.Controls.Entry.IsPasswordProperty, true);
            __internalref5.Children.Add((global::Microsoft.Maui.IView)__internalref2);
            __internalref3.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Red);
            __internalref3.SetValue(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.VisualElement.VisibilityConverter().ConvertFromInvariantString("False"));
            __internalref5.Children.Add((global::Microsoft.Maui.IView)__internalref3);
            __internalref4.SetValue(global::Microsoft.Maui.Controls.Button.TextProperty, "Login");
            __internalref4.Clicked += __that.OnLoginClicked;
            __internalref5.Children.Add((global::Microsoft.Maui.IView)__internalref4);
            __that.SetValue(global::Microsoft.Maui.Controls.ContentPage.ContentProperty, __internalref5);
        }
    }
}
