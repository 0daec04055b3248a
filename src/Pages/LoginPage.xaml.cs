/*
 * Login screen whose controls are all built in code. InitializeComponent creates a title, email
 * and password entries, a hidden red error label and a button, and wires the button's Clicked
 * event to OnLoginClicked. On a match the handler replaces the app's main page with MainPage. On
 * any mismatch it reveals the error label.
 */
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
            // This call must come first because it assigns the two entry fields and the error
            // label that OnLoginClicked reads.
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
                // Setting Application.Current.MainPage replaces the root page rather than pushing
                // onto a navigation stack, so the login page is not kept underneath.
                Application.Current.MainPage = new GalraTia.Views.MainPage();
            }
            else
            {
                errorLabel.Text = "Invalid login credentials.";
                // Nothing here hides the label again, so it stays shown across later failed
                // attempts.
                errorLabel.IsVisible = true;
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [MemberNotNull(nameof(emailEntry))]
        [MemberNotNull(nameof(passwordEntry))]
        [MemberNotNull(nameof(errorLabel))]
        private void InitializeComponent()
        {
            var titleLabel = new global::Microsoft.Maui.Controls.Label();
            emailEntry = new global::Microsoft.Maui.Controls.Entry();
            passwordEntry = new global::Microsoft.Maui.Controls.Entry();
            errorLabel = new global::Microsoft.Maui.Controls.Label();
            var loginButton = new global::Microsoft.Maui.Controls.Button();
            var layout = new global::Microsoft.Maui.Controls.VerticalStackLayout();
            global::Microsoft.Maui.Controls.Internals.INameScope nameScope = global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new global::Microsoft.Maui.Controls.Internals.NameScope();
            global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);
            layout.transientNamescope = nameScope;
            titleLabel.transientNamescope = nameScope;
            emailEntry.transientNamescope = nameScope;
            nameScope.RegisterName("emailEntry", emailEntry);
            if (emailEntry.StyleId is null)
                emailEntry.StyleId = "emailEntry";
            passwordEntry.transientNamescope = nameScope;
            nameScope.RegisterName("passwordEntry", passwordEntry);
            if (passwordEntry.StyleId is null)
                passwordEntry.StyleId = "passwordEntry";
            errorLabel.transientNamescope = nameScope;
            nameScope.RegisterName("errorLabel", errorLabel);
            if (errorLabel.StyleId is null)
                errorLabel.StyleId = "errorLabel";
            loginButton.transientNamescope = nameScope;
            this.SetValue(global::Microsoft.Maui.Controls.Page.TitleProperty, "Login");
            layout.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(30));
            layout.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 20.0);
            titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Login");
            titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 24.0);
            titleLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            layout.Children.Add(titleLabel);
            emailEntry.SetValue(global::Microsoft.Maui.Controls.Entry.PlaceholderProperty, "Email");
            layout.Children.Add(emailEntry);
            passwordEntry.SetValue(global::Microsoft.Maui.Controls.Entry.PlaceholderProperty, "Password");
            passwordEntry.SetValue(global::Microsoft.Maui.Controls.Entry.IsPasswordProperty, true);
            layout.Children.Add(passwordEntry);
            errorLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Red);
            errorLabel.SetValue(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, false);
            layout.Children.Add(errorLabel);
            loginButton.SetValue(global::Microsoft.Maui.Controls.Button.TextProperty, "Login");
            loginButton.Clicked += OnLoginClicked;
            layout.Children.Add(loginButton);
            this.SetValue(global::Microsoft.Maui.Controls.ContentPage.ContentProperty, layout);
        }
    }
}
