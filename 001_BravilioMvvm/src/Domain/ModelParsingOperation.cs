using System.Text;
using System.Windows;

namespace Bravilio.Mvvm.Domain
{
    public class ModelParsingOperation : BasicModel
    {
        private string myBuild;

        /// <summary>
        /// this constructor should probably be final ! {only hopefully}!
        /// </summary>
        public ModelParsingOperation(string ID, string Version)
        {
            // The constructor wraps the text in a <Model> tag, while UpdateWithBuilder uses the
            // class name as the tag.
            myBuild = "Model " + ID + " : Version " + Version;
            DocumentXaml = "<Model>" + this.myBuild + "</Model>";
        }

        public override void UpdateWithBuilder(StringBuilder updater)
        {
            var tmp = updater.ToString();
            // The builder's text replaces the version. A null updater throws here.
            myBuild = "Model " + ID + " : Version " + tmp;
            DocumentXaml = "<ModelParsingOperation>" + myBuild + "</ModelParsingOperation>";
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
