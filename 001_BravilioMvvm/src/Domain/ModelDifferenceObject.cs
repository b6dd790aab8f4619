/*
 * Describes a model as the text "Model {ID} : Version {Version}", kept in Build, and wraps it in a
 * tag in DocumentXaml, which ToString returns; UpdateWithBuilder rebuilds both from new version
 * text.
 */
using System;
using System.Text;
using System.Windows;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Domain
{
    public class ModelDifferenceObject : BasicModel
    {
        private string myBuild;

        public override object SubContext
        {
            get => ModelDifferenceObject.subContext;
            set => ModelDifferenceObject.subContext = value;
        }

        /// <summary>
        /// Static, so every ModelDifferenceObject reads and writes this same SubContext value.
        /// </summary>
        private static object subContext = new object();

        /// <summary>
        /// this constructor should probably be final ! {only hopefully}!
        /// </summary>
        public ModelDifferenceObject(string ID, string Version)
        {
            this.myBuild = "Model " + ID + " : Version " + Version;
            this.DocumentXaml = "<Model>" + this.myBuild + "</Model>";
        }

        public override void UpdateWithBuilder(StringBuilder updater)
        {
            var tmp = updater.ToString();
            // E.g. ID "7" and builder text "2.0" give "Model 7 : Version 2.0"; the wrapping tag
            // then changes from Model to ModelDifferenceObject.
            this.myBuild = "Model " + this.ID + " : Version " + tmp;
            this.DocumentXaml = "<ModelDifferenceObject>" + myBuild + "</ModelDifferenceObject>";
        }

        public string Build => this.myBuild;

        /// <summary>
        /// returns the document xaml code of the instance
        /// </summary>
        public override string ToString()
        {
            return DocumentXaml;
        }
    }
}
