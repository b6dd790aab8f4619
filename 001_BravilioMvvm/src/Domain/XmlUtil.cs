/*
 * Reads reader information out of XML, both in strings and in parsed documents. getReaderInfo asks
 * Code_GetReaderInfo for an RD document and fills a CodeDevice's serial number, display name and
 * firmware version. getDeviceListFromXmlString builds CodeDevice entries from a CodeDevices list
 * into a dictionary the caller supplies. getFileListFromXmlString turns a FileList into rows, and
 * ProcessDeviceResponses checks a response buffer for a success reply. Field lookups through
 * readXmlField and RetrieveDeviceField8200 return an empty string when nothing matches, so a
 * missing field and an empty one look the same to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using static Bravilio.Mvvm.Domain.ReaderMethods;

namespace Bravilio.Mvvm.Domain;

internal class XmlUtil
{
    /// <summary>
    /// Selects the node for the XPath nodename and returns the first attribute named fieldName,
    /// searching the node's children before the node itself. An SN attribute counts only on an RR
    /// element. When nodename selects no single node, the nodes matched relative to the root
    /// element are searched instead. An empty string comes back when nothing matches.
    /// </summary>
    public static string RetrieveDeviceField8200(XmlDocument doc, string fieldName, string nodename)
    {
        XmlNode node = doc.SelectSingleNode(nodename);
        if (node != null)
        {
            foreach (XmlNode child in node)
            {
                foreach (XmlAttribute atbute in child.Attributes)
                {
                    if (atbute.Name == fieldName)
                    {
                        // Example: with fieldName SN, nodename RD and the document <RD><X
                        // SN="1"/><RR SN="42"/></RD>, the SN on X is passed over and 42 is
                        // returned.
                        if(atbute.Name == "SN")
                        {
                            if(atbute.OwnerElement.Name == "RR")
                            {
                                return atbute.Value;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        return atbute.Value;
                    }
                }
            }

            // Reached only when no child carried the field; the node's own attributes are checked
            // with the same SN rule.
            foreach (XmlAttribute atbute in node.Attributes)
            {
                if (atbute.Name == fieldName)
                {
                    if (atbute.Name == "SN")
                    {
                        if (atbute.OwnerElement.Name == "RR")
                        {
                            return atbute.Value;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    return atbute.Value;
                }
            }
        }
        else
        {
            // Here the first matching attribute is returned without the SN check.
            XmlNodeList root = doc.DocumentElement.SelectNodes(nodename);
            foreach (XmlNode child in root)
            {
                foreach (XmlAttribute atbute in child.Attributes)
                {
                    if (atbute.Name == fieldName)
                    {
                        return atbute.Value;
                    }
                }
            }
        }

        return "";
    }

    /// <summary>
    /// Returns 0 on success, the nonzero code from Code_GetReaderInfo when that call fails, or -1
    /// when the reply is not well-formed XML. SerialNumber, name and firmwareVersion are written
    /// only after the reply has parsed.
    /// </summary>
    public static int getReaderInfo(ReaderMethods.CodeDevice reader)
    {
        int ret = -5;
        IntPtr handlePtr = (IntPtr)reader.devHandleptr;

        // The builder's capacity, 1024, is passed as the buffer length for the native call.
        StringBuilder bufferRet = new StringBuilder((int)1024);
        ret = Code_GetReaderInfo(reader.devHandleptr, bufferRet, (uint)bufferRet.Capacity);
        if (ret != 0)
        {
            return ret;
        }

        XmlDocument respDoc = new XmlDocument();
        try
        {
            respDoc.LoadXml(bufferRet.ToString());
        }
        catch (Exception exc)
        {
            return -1;
        }
        // Fields come from the direct children of the RD root: RR gives SN and MD, and FW gives
        // VS. A missing field becomes an empty string.
        XmlNodeList rd = respDoc.SelectSingleNode("RD").ChildNodes;

        reader.SerialNumber = readXmlField(rd, "RR", "SN");
        reader.name = "";
        // Only serial and USB VCOM readers get their port path as a name prefix; other types start
        // from an empty name.
        if (reader.type == Code_DeviceType.CodeDevice_Serial)
        {
            // remove trailing check marks that sometimes are shown in the name
            if (reader.path[reader.path.Length - 1] == '√')
            {
                // TrimEnd drops every trailing check mark, not just the last one.
                reader.path = reader.path.TrimEnd('√');
            }
            reader.name = reader.path + ": ";
        }
        else if (reader.type == Code_DeviceType.CodeDevice_UsbVcom)
        {
            // remove trailing check marks that sometimes are shown in the name
            if (reader.path[reader.path.Length - 1] == '√')
            {
                reader.path = reader.path.TrimEnd('√');
            }
            reader.name = reader.path + ": ";
        }
        // Example: path COM3√, MD value X and SN 42 give the name COM3: X (42). A USB vendor
        // reader with the same fields gets X (42).
        reader.name = reader.name + readXmlField(rd, "RR", "MD") + " (" + reader.SerialNumber + ")";

        reader.firmwareVersion = readXmlField(rd, "FW", "VS");


        return ret;
    }

    /// <summary>
    /// Returns true when the buffer parses as XML holding a success Response. It also returns true
    /// when any exception other than XmlException is thrown. Text not starting with &lt; returns
    /// false without being parsed.
    /// </summary>
    public static bool ProcessDeviceResponses(ref String responseBuffer)
    {
        bool success = false;
        try
        {
            if (responseBuffer.StartsWith("<"))
            {
                XmlDocument responseXML = new XmlDocument();
#pragma warning disable S3220 // Method calls should not resolve ambiguously to overloads with "params"
                responseXML.LoadXml(responseBuffer);
#pragma warning restore S3220 // Method calls should not resolve ambiguously to overloads with "params"

                // The test runs on re-serialized text, so it matches a Response element whose
                // first attribute is Val with the value 0.
                if (responseXML.InnerXml.Contains("Response Val=\"0\""))
                {
                    success = true;
                }
                else if (responseXML.InnerXml.Contains("PX") && responseXML.InnerXml.Contains("SX"))
                {
                    var cur = responseXML.SelectSingleNode("CD");
                    if (cur != null)
                    {
                        var ret = readXmlField(cur.ChildNodes, "OP", "PX");
                    }
                }
            }
        }
        catch (XmlException e)
        {
            // When the buffer holds two documents back to back, it is cut through the ref
            // parameter to start at the first <Response, and the result stays false. Example:
            // <FileList/><Response Val="0"/> becomes <Response Val="0"/>, which the next call
            // reports as success.
            if (e.Message.Contains("There are multiple root elements"))
            {
                // so the main concern is a resend of the file list, which has happened recently 
                // due to other changes, so lets reset our buffer till the next xml response
                int responseStart = responseBuffer.IndexOf("<Response");
                if (responseStart >= 0)
                {
                    responseBuffer = responseBuffer.Substring(responseStart);
                }
            }
        }
        catch (Exception exc)
        {
            return true;
        }

        return success;
    }

    /// <summary>
    /// Returns the attributeName value from the first element named fieldName that has that
    /// attribute; elements lacking it are skipped. A null list or no match gives an empty string.
    /// Example: for &lt;RR MD="X"/&gt;&lt;RR SN="42"/&gt;, looking up RR and SN passes over the
    /// first RR and returns 42.
    /// </summary>
    private static string readXmlField(XmlNodeList nodeElement, string fieldName, string attributeName)
    {
        string ret = "";
        bool isFound = false;
        if (nodeElement != null)
        {
            foreach (XmlNode InfoNode in nodeElement)
            {
                if (InfoNode.Name != fieldName)
                {
                    continue;
                }

                foreach (XmlAttribute atbute in InfoNode.Attributes)
                {
                    if (atbute.Name != attributeName)
                    {
                        continue;
                    }

                    ret = atbute.Value;
                    isFound = true;
                    break;
                }
                if (isFound)
                {
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Reads a reader's file list, &lt;FileList&gt;&lt;File Name="" Size="" Time="" Revision=""/&gt;...&lt;/FileList&gt;,
    /// into list rows; a missing attribute gives an empty field.
    /// </summary>
    public static List<UploadFileListItem> getFileListFromXmlString(string xmlString)
    {
        // Malformed input makes LoadXml throw out of this method, unlike in
        // getDeviceListFromXmlString. Only File elements directly under a FileList root are read.
        var doc = new XmlDocument();
        doc.LoadXml(xmlString);
        return doc.SelectNodes("FileList/File").Cast<XmlElement>()
            .Select(file => new UploadFileListItem(file.GetAttribute("Name"), file.GetAttribute("Size"),
                file.GetAttribute("Time"), file.GetAttribute("Revision")))
            .ToList();
    }

    /// <summary>
    /// Adds one entry per child of the CodeDevices root to devList, keyed by path, so an entry with
    /// the same path is replaced. A string that still fails to parse returns at once and leaves
    /// devList untouched.
    /// </summary>
    public static void getDeviceListFromXmlString(string xmlString, Dictionary<string, ReaderMethods.CodeDevice> devList)
    {
        XmlDocument doc = new XmlDocument();
        // Every & is escaped before parsing, so a bare ampersand in a path does not stop the load.
        xmlString = xmlString.Replace("&", "&amp;");
        try
        {
            doc.LoadXml(xmlString);
        }
        catch (Exception exc)
        {
            return;
        }

        XmlNodeList children = doc.SelectSingleNode("CodeDevices").ChildNodes;
        foreach (XmlNode child in children)
        {
            // Each device starts as CodeDevice_None with no path and handle 0, so a child without
            // recognised type text keeps CodeDevice_None.
            Code_DeviceType type = Code_DeviceType.CodeDevice_None;
            string port = "none";
            int handle = 0;
            foreach (XmlNode childinfo in child.ChildNodes)
            {
                if (childinfo.Name == "type")
                {
                    if (childinfo.InnerText == "Serial_Port")
                    {
                        type = Code_DeviceType.CodeDevice_Serial;
                    }

                    // Serial_Port is tested on its own and the other three names in a separate
                    // chain. Any other text leaves the type unchanged.
                    if (childinfo.InnerText == "Vcom_Port")
                    {
                        type = Code_DeviceType.CodeDevice_UsbVcom;
                    }
                    else if (childinfo.InnerText == "Hid_Vendor")
                    {
                        type = Code_DeviceType.CodeDevice_UsbVendor;
                    }
                    else if (childinfo.InnerText == "Hid_Keyboard")
                    {
                        type = Code_DeviceType.CodeDevice_UsbKb;
                    }
                }
                else if (childinfo.Name == "path")
                {
                    port = childinfo.InnerText;
                }
                else if (childinfo.Name == "devHandle")
                {
                    // devHandle is read as hexadecimal, so 1A2B gives 6699. Text that is not hex
                    // throws out of the method.
                    handle = System.Convert.ToInt32(childinfo.InnerText, 16);
                }
            }

            // A child with no path element, or with a zero handle, is skipped.
            if (port != "none" && handle != 0)
            {
                ReaderMethods.CodeDevice dev;
                dev = new ReaderMethods.CodeDevice(type, port, handle);
                dev.status = Code_DeviceStatus.status_ready;
                devList[port] = dev;
                // Set for each added device, so after the loop it holds the AvailableWaitHandle of
                // the last device added, or null when that device has no fwUpgradeSema.
                handleToSlim = (dev.fwUpgradeSema != null) ? dev.fwUpgradeSema.AvailableWaitHandle : null;
            }
        }
    }

    /// <summary>
    /// Written by getDeviceListFromXmlString each time a device is added, and kept between calls.
    /// </summary>
    internal static WaitHandle handleToSlim;
}
