/*
 * Turns a dotted version string into four integers, where the first four '.'-separated parts
 * become major, minor, revision and build and any further parts are ignored.
 */
using System;
using System.Text;

namespace Bravilio.Mvvm.Domain
{
    public class DLLVersion
    {
        public int major;
        public int minor;
        public int revision;
        public int build;

        //version number in the form of ‘1.2.205.6’
        public DLLVersion(StringBuilder str)
        {
            string[] c = str.ToString().Split('.');
            major = Convert.ToInt32(c[0]);
            minor = Convert.ToInt32(c[1]);
            revision = Convert.ToInt32(c[2]);
            build = Convert.ToInt32(c[3]);
        }
    }
}
