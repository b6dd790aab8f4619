using System.Text;

namespace Bravilio.Mvvm.Domain
{
    internal class ModelBarcodeOperation : BasicModel
    {
        private string myBuild;

        /// <summary>
        /// this constructor should probably be final ! {only hopefully}!
        /// </summary>
        public ModelBarcodeOperation(string ID, string Version)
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
            DocumentXaml = "<ModelBarcodeOperation>" + myBuild + "</ModelBarcodeOperation>";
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
