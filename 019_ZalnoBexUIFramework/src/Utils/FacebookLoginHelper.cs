/*
 * Runs a web login in a WPF window that hosts a WinForms browser. It returns a task that completes
 * with the final URL when that URL carries an access token, and with null when access is denied, a
 * close URL is reached or the user closes the window. The dialog size comes from the static
 * BorderWidth and BorderHeight, which InitDialog copies from a reference element. If InitDialog is
 * never called, both stay 0 and the window has zero size. The static IsCloseButtonTriggered flag
 * tells the Closed handler whether code or the user closed the window. DeleteUserLoginCookie
 * expires every cookie found for two fixed login URLs.
 */
using Talrerio.Platform.Profiles;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using Application = System.Windows.Application;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace ZalnoBex.UI.Framework.Utils
{
    public static class FacebookLoginHelper
    {
        private static readonly log4net.ILog Logger   = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Uri FaceBookLoginUrl1 = new Uri("https://ssl.facebook.com/desktopapp.php");
        private static readonly Uri FaceBookLoginUrl2 = new Uri("https://login.facebook.com/login.php");
        /// <summary>
        /// Stays 0 until InitDialog runs; AuthenticateAsync reads it when it builds the window.
        /// </summary>
        private static double BorderWidth = 0.0;
        private static double BorderHeight = 0.0;
        private static Point TopLeftPt = default(Point);
        private static FrameworkElement LoginPage;
        /// <summary>
        /// True means a close should count as a user cancel. Code that closes the window and sets
        /// the result itself clears it first.
        /// </summary>
        private static bool IsCloseButtonTriggered = true;

        public static Task<string> AuthenticateAsync(Uri uri, string title)
        {
            var tcs = new TaskCompletionSource<string>();

            WebBrowser webBrowser = new WebBrowser { Dock = DockStyle.Fill};

            WindowsFormsHost windowsFormsHost = new WindowsFormsHost
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Margin = new Thickness(10.0),
                Child = webBrowser
            };

            Border border = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                Width = BorderWidth,
                Height = BorderHeight,
                Child = windowsFormsHost
            };

            Window win = new Window();
            win.Title = title;
            win.Content = border;
            win.Width = BorderWidth;
            win.Height = BorderHeight;
            win.Owner = Application.Current.MainWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // A window closed by the user completes the task with null; code that sets a result
            // itself clears the flag so the task is not completed twice.
            win.Closed += (s, e) =>
            {
                if (IsCloseButtonTriggered)
                {
                    tcs.SetResult(null);
                }                    
            };

            // Re-measures the login element after the main window resizes. UpdateLayout runs first
            // so its ActualWidth and ActualHeight are current before the sizes are copied.
            Application.Current.MainWindow.SizeChanged += (s, e) =>
            {
                Application.Current.MainWindow.UpdateLayout();
                InitDialog(FacebookLoginHelper.LoginPage);
                win.Width = BorderWidth;
                win.Height = BorderHeight;
                border.Width = BorderWidth;
                border.Height = BorderHeight;
            };

            webBrowser.Navigate(uri);
            webBrowser.Navigated += new WebBrowserNavigatedEventHandler(delegate (Object sender, WebBrowserNavigatedEventArgs args)
            {
                if (args.Url != null)
                {
                    if (args.Url.OriginalString.Contains("access_token"))
                    {
                        // The flag is cleared before Close so the Closed handler skips its
                        // SetResult(null). It is restored afterwards for the next login.
                        IsCloseButtonTriggered = false;
                        win.Close();
                        tcs.SetResult(args.Url.ToString());
                        IsCloseButtonTriggered = true;
                    }
                    else if (args.Url.OriginalString.Contains("error=access_denied"))
                    {
                        IsCloseButtonTriggered = false;
                        tcs.SetResult(null);
                        win.Close();
                        IsCloseButtonTriggered = true;
                    }
                    else if (args.Url.OriginalString.Equals("https://www.facebook.com/"))
                    {
                        // The flag is still true here, so the Closed handler completes the task
                        // with null.
                        win.Close();
                        return;
                    }
                    else if (args.Url.OriginalString != "https://api.vendor.example/clpl/v1/facebook/redirect" && ! args.Url.ToString().Contains("blank"))
                    {
                        win.Show();
                    }
                    else if (args.Url.OriginalString.Contains("close"))
                    {
                        IsCloseButtonTriggered = false;
                        tcs.SetResult(null);
                        win.Close();
                        IsCloseButtonTriggered = true;
                    }
                }

            });

            return tcs.Task;
        }

        public static void InitDialog(object obj)
        {
            // These defaults remain when obj is null or not a FrameworkElement.
            BorderWidth = 450.0;
            BorderHeight = 350.0;
            LoginPage = obj as FrameworkElement;

            if (LoginPage != null)
            {
                if (LoginPage is Window)
                {
                    // For a Window, the offset is the difference between the two windows' screen
                    // origins.
                    Vector p = LoginPage.PointToScreen(new Point(0.0, 0.0)) - Application.Current.MainWindow.PointToScreen(new Point(0.0, 0.0));
                    FacebookLoginHelper.TopLeftPt = new Point(p.X, p.Y);
                }
                else
                {
                    // Needs LoginPage to be a visual descendant of the main window.
                    GeneralTransform positionTransform = LoginPage.TransformToAncestor(Application.Current.MainWindow);
                    FacebookLoginHelper.TopLeftPt = positionTransform.Transform(new Point(0.0, 0.0));
                }

                // ActualWidth and ActualHeight are 0 before the element's first layout pass.
                FacebookLoginHelper.BorderWidth = LoginPage.ActualWidth;
                FacebookLoginHelper.BorderHeight = LoginPage.ActualHeight;
            }
        }

        public static void DeleteUserLoginCookie()
        {
            try
            {
                DeleteCookies(FaceBookLoginUrl1);
                DeleteCookies(FaceBookLoginUrl2);
            }
            catch (Exception ex)
            {
                // A failure in the first URL skips the second, and the error is only logged.
                Logger.Info("Error resetting facebook login", ex);
            }
        }

        private static void DeleteCookies(Uri url)
        {
            string cookieString = string.Empty;
            try
            {
                // If the read fails, the string stays empty and no cookie is deleted for this URL.
                cookieString = Application.GetCookie(url);
            }
            catch { }
            if (!string.IsNullOrEmpty(cookieString))
            {
                string[] cookies = cookieString.Split(';');
                foreach (string cookie in cookies)
                {
                    // A value greater than 0 skips segments with no '=' or an empty name. For
                    // "a=1; b=2" this deletes "a" and "b".
                    if (cookie.IndexOf('=') > 0)
                    {
                        string name = cookie.Substring(0, cookie.IndexOf('=')).Trim();
                        DeleteCookie(name, url);
                    }
                }
            }
        }

        private static void DeleteCookie(string name, Uri url)
        {
            try
            {
                DateTime expiration = DateTime.UtcNow - TimeSpan.FromDays(1);
                // The expiry date is one day in the past, written in RFC 1123 form, so the cookie
                // counts as expired.
                string facebookCookie = string.Format("{0}=; expires={1}; path=/; domain=.facebook.com", name, expiration.ToString("R"));
                Application.SetCookie(url, facebookCookie);
            }
            catch (Exception)
            {
            }
        }
    }
}
