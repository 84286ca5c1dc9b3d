/*
 * Sets up the MVVM Light container and exposes view models to XAML bindings. The constructor
 * points the common service locator at SimpleIoc's default container and registers a navigation
 * service and the home page view model. After that, the HomePageViewModel property resolves from
 * that container.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using System.Windows.Controls;
using System.Reflection;
using log4net;
using GalaSoft.MvvmLight;

namespace Talrerio.SXFiConnect.ViewModels
{
    public class ViewModelLocator
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public ViewModelLocator()
        {
            Logger.Debug("-------------------------- ViewModelLocator is created.");
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // At design time the designer gets the design navigation service; at run time a
            // factory creates NavigationService when it is first resolved.
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                SimpleIoc.Default.Register<INavigationService, DesignNavigationService>();
            }
            else
            {
                SimpleIoc.Default.Register<INavigationService>(() =>
                {
                    return new NavigationService();
                });
            }
            // Passing true creates the view model at registration rather than on first request.
            SimpleIoc.Default.Register<HomePageViewModel>(true);

        }

        public HomePageViewModel HomePageViewModel
        {
            get
            {
                // Without a key, SimpleIoc returns its cached default instance, so every read
                // gives the same object.
                return ServiceLocator.Current.GetInstance<HomePageViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
