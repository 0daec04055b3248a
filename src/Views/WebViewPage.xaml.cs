/*
 * Page that loads the address passed as the "url" navigation query value into its web view.
 */
using System;
using Microsoft.Maui.Controls;

namespace GalraTia.Views
{
    [QueryProperty(nameof(Url), "url")]
    public partial class WebViewPage : ContentPage
    {
        private string _url;

        public string Url
        {
            get => _url;
            set
            {
                // Unescaped first so an encoded address loads as a plain URL.
                _url = Uri.UnescapeDataString(value);
                SurgiKOLWebView.Source = _url;
            }
        }

        public WebViewPage()
        {
            InitializeComponent();
        }
    }
}
