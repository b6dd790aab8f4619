using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Bravilio.Mvvm.Domain;

namespace CortexTools3.View
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    public partial class Shell : UserControl
    {
        public Shell()
        {
            String culture = Thread.CurrentThread.CurrentCulture.Name;
                        
            // Rebuilding from the name drops any user overrides the current culture object held,
            // leaving default settings for that culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);

            // The defaults make threads created later start with the same culture as this one.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
            InitializeComponent();
        }

        /// <summary>
        /// Sets Shell as the object
        /// <param name="serviceType"></param>
        /// <returns> Returns a list of  "Shell" as the object</returns>
        /// </summary>
        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            if (serviceType == typeof(Shell))
                return new List<Shell>() { new Shell() };

            return new List<object>();
        }

        /// <summary>
        /// Sets Shell as the generic Type TService
        /// <returns> Returns a list of Shell as the generic Type TService</returns>
        /// </summary>
        public IEnumerable<TService> GetAllInstances<TService>()
        {
            // Always asks for Shell regardless of TService; the cast fails unless TService is
            // Shell or a base of it.
            return (IEnumerable<TService>)GetAllInstances(typeof(Shell));
        }

        public object GetInstance(Type serviceType)
        {
            if (serviceType == typeof(Shell))
                return new Shell();

            // Any type other than Shell gives null rather than throwing.
            return null;
        }

        public object GetInstance(Type serviceType, string key)
        {
            return GetInstance(serviceType);
        }

        /// <summary>
        /// Retrieves instance of TService by returning GetInstance as a Type
        /// <returns> Returns the Shell of  TService </returns>
        /// </summary>
        public TService GetInstance<TService>()
        {
            // Casts the single instance for TService; types other than Shell give null.
            return (TService)GetInstance(typeof(TService));
        }

        public TService GetInstance<TService>(string key)
        {
            return GetInstance<TService>();
        }

        public object GetService(Type serviceType)
        {
            // The key is ignored, so this matches GetInstance(serviceType).
            return GetInstance(serviceType, String.Empty);
        }

    }
}
