/*
 * Provides a fixed IModel whose id, module, execute flag and document text come from static
 * fields, so every instance reports the same values. The two context properties read and write
 * static storage, so assigning them through one instance changes them for all; derived classes may
 * override them and UpdateWithBuilder.
 */
using System;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace Bravilio.Mvvm.Domain
{
    public class BasicModel : IModel
    {
        private static  string id = "1.1";

        private static string basicConfigurationModule = "Bravilio";

        private static bool canExecute = true;
        
        private static object subContext = new object();

        private static object otherSubContext = new object();

        public virtual object SubContext { get => subContext; set => subContext = value; }

        public string ID => id;

        public string Module => basicConfigurationModule; 

        public bool CanExecute => canExecute;

        public IModel Model
        {
            // Returns the instance itself; assignments are ignored.
            get { return this; }
            set { }
        }

        public bool XMLPrintingMessages
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Always built from module and id, for example "Basic Model Module : Bravilio Version Id :
        /// 1.1". Assigned text is discarded.
        /// </summary>
        public string DocumentXaml
        {
            get => $"Basic Model Module : {basicConfigurationModule} Version Id : {id}";
            set { }
        }

        public virtual object OtherSubContext { get => otherSubContext; set => otherSubContext = value; }

        public virtual void UpdateWithBuilder(StringBuilder updater)
        {
            // DocumentXaml discards assignments, so this call leaves state unchanged; a null
            // updater throws NullReferenceException here.
            string tmpString = updater.ToString();
            this.DocumentXaml = tmpString;
        }
    }
}
