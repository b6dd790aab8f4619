using System;
using System.IO;
using System.Text;
using System.Windows;
using LocalResources = ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Domain;

public static class ReaderAllTextOut
{
    /// <summary>
    /// Read in the entire contents of the file, stripping comments.
    /// </summary>
    /// <param name="fileName">Name (and path) of the file to read.</param>
    /// <param name="itemCount">Output. Number of nonblank lines in the file</param>
    /// <returns>The contents of the file as a StringBuilder object.</returns>
    public static StringBuilder ReadFile(string fileName, ref int itemCount, Window referenceForTaskDialog)
    {
        string line = string.Empty;
        var returnBuf = new StringBuilder();
        itemCount = 0;
        // A missing file returns an empty builder with itemCount 0.
        if (!File.Exists(fileName))
            return new StringBuilder();
        try
        {
            using (var r = new StreamReader(fileName))
            {
                line = r.ReadLine();
                while (line != null)
                {
                    // A line starting with // becomes a blank line and is not counted. Every other
                    // line is counted, blank lines included.
                    if (line.StartsWith("//"))
                        line = "\n";
                    else
                        itemCount++;
                    // The rest of the line from the first // is cut and the remainder trimmed, so
                    // "ABC // note" gives "ABC".
                    if (line.Contains(@"//"))
                        line = line.Substring(0, line.IndexOf(@"//")).Trim();
                    // Each line gets CRLF appended, so a comment line becomes "\n\r\n".
                    if (line != null)
                        returnBuf.Append($"{line}\r\n");

                    line = r.ReadLine();
                }

                r.Close();
                if (returnBuf.Length > 0)
                    line = returnBuf.ToString();
            }
        }
        catch (Exception e)
        {
            // After the dialog the text read so far is still returned.
            var dialog = new WpfDialogService(LocalResources.MainWindowRes.ErrorDownloadTitle,
                LocalResources.MainWindowRes.ErrorDownloadHeader, e.Message, ButtonType.Ok);
            dialog.Show();
        }

        return returnBuf;
    }
}
