using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IAStorViewModel
{
    /// <summary>What the view models may ask of the console's window.</summary>
    public interface IDialogService
    {
        /// <summary>Asks the window to show the page of this key.</summary>
        void ChangePage(string page);
    }

    /// <summary>The window's answer to view models that need it: it tells the window by a "ChangePage" notification.</summary>
    public class DialogService : IDialogService, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The page last asked for.</summary>
        public string ProposedPage { get; private set; }

        public void ChangePage(string page)
        {
            ProposedPage = page;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ChangePage"));
        }
    }

    /// <summary>Hands services to the view models that are built while the window sets itself up.</summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> sServices = new Dictionary<Type, object>();

        public static void Add<T>(T service)
        {
            lock (sServices)
            {
                sServices[typeof(T)] = service;
            }
        }

        /// <summary>The service, or null; it stays for the next one who asks.</summary>
        public static T Get<T>() where T : class
        {
            lock (sServices)
            {
                object service;
                return sServices.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }

        /// <summary>Takes the service out: nobody gets it after this.</summary>
        public static T Dequeue<T>() where T : class
        {
            lock (sServices)
            {
                T service = Get<T>();
                sServices.Remove(typeof(T));
                return service;
            }
        }
    }
}
