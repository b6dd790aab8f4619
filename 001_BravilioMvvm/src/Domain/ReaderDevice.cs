/*
 * Describes a code reader device and builds dictionaries of placeholder devices from device XML.
 * CreateFakeCodeDeviceCommCollectionObject is the entry point: a CodeDevices8200 list is parsed
 * device by device into parallel type and name lists, matched against the '|'-separated command
 * pieces, and copied out of FakeCodeDeviceCommObj.DevicesList, which is then cleared; any other
 * input is parsed as one device and returned as a one-entry dictionary. ParseDeviceInfo and
 * RetrieveDeviceField8200 write DeviceName, ModelName, SerialNumber and related fields as they go,
 * so call order decides the final values. The Is checks combine the constructor's device type with
 * ModelName.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml;
using Bravilio.Mvvm.Model;

namespace Bravilio.Mvvm.Domain;

public class ReaderDevice : IDevice
{
	/// <summary>
	/// Passing this as the attribute name makes RetrieveDeviceField8200 build a display name
	/// instead of looking up an attribute.
	/// </summary>
	private const string DEVICEINFO = "DEVICEINFO";
	private readonly DeviceType _deviceType;
	private bool open;
	private bool accessible;
	private string status;
	private DeviceStatusOptions deviceStatus;

	#region Fake Settings Bluetooth dongle with Base

	/// <summary>
	/// Fixed settings XML that ParseDeviceInfo loads in place of the device XML when it fills the
	/// serial, firmware, model and related fields.
	/// </summary>
	protected const string fakeSettingsBaseStation =
		"<BT><CM CM=\"UN\" TM=\"10000\" LB=\"100\" RD=\"0\" /><BR SN =\"\" AN=\"BTDG27 Station\" BA=\"000BEF100123\" DD=\"0808\" BO=\"6\" SD=\"6.0.0\" CP=\"0\" TP=\"-8\" LT=\"0\" PD=\"1000\" PR=\"500\" LL=\"\" /><MI SN =\"3279362309\" CP=\"\" MJ=\"1\" MN=\"3\" BV=\"2\" OP=\"0\" VS=\"1.3.2\" IS=\"\" FT=\"C012048\" MD=\"BTDG27R\" MT=\"BTDG27\" HW=\"15\" /><UB MF =\"\" PN=\"\" FS=\"0\" PD=\"0\" KL=\"0\" IC=\"0\" IS=\"0\" RL=\"0\" /><ST IC=\"0\" DC=\"0\" AC=\"0\" SP=\"60000\" SE=\"0\" PC=\"1\" /></BT>";

	#endregion


	protected string terminalMessage = string.Empty;
	protected string modelName = string.Empty;
	/// <summary>
	/// Counter appended to placeholder names, starting at 1 and increasing once per placeholder,
	/// e.g. "Dongle ID: 0000000001".
	/// </summary>
	private int counterTempName = 1;
	private string serialNumber = string.Empty;
	public System.Windows.Visibility MultiActiveCheckVisibility { get; set; } = System.Windows.Visibility.Collapsed;

	#region Constructor

	/// <summary>
	/// Creates an instance of a generic reader device to be enabled for communications.
	/// </summary>
	public ReaderDevice()
	{
		_deviceType = DeviceType.Unknown;
		this.deviceStatus = DeviceStatusOptions.Ready;
		status = "Ready";
	}

	/// <summary>
	/// Creates an instance of a generic reader device to be enabled for communications.
	/// </summary>
	/// <param name="deviceType">Establishes the type of device used.</param>
	/// <param name="code">A string with the name of the code device</param>
	/// <remarks>
	/// This constructor is used only to create fake code devices when the communications
	/// are active and no ports can be found for reader devices.
	/// </remarks>
	public ReaderDevice(DeviceType deviceType, string code = "")
	{
		_deviceType = deviceType;
		DeviceCode = code;
		this.deviceStatus = DeviceStatusOptions.Ready;
		status = "Ready";
		// Codes of up to 10 characters also serve as the serial number, e.g. "1060032456"; longer
		// codes leave it empty, and a null code throws here.
		if (code.Length <= 10)
		{
			serialNumber = code;
		}
	}

	public ReaderDevice(CommunicationMode comMode, string code)
	{
		_deviceType = DeviceType.Unknown;
		DeviceCode = code;
		deviceStatus = DeviceStatusOptions.Ready;
		status = "Ready";

		// Maps the communication mode to a device type as listed: SerialPort8200 and
		// UsbHideBaseStationDevice both give CodeDevice_Serial, and any unlisted mode falls back
		// to CodeDevice_UsbVcom.
		switch (comMode)
		{
			case CommunicationMode.UsbKeyboardBaseStation:
				_deviceType = DeviceType.CodeDevice_UsbVendor;
				break;
			case CommunicationMode.UsbKeyboard:
				_deviceType = DeviceType.CodeDevice_UsbBaseStation;
				break;
			case CommunicationMode.UsbHideBaseStationDevice:
				_deviceType = DeviceType.CodeDevice_Serial;
				break;
			case CommunicationMode.SerialPort8200:
				_deviceType = DeviceType.CodeDevice_Serial;
				break;
			case CommunicationMode.VcomPort:
				_deviceType = DeviceType.CodeDevice_UsbVcom;
				break;
				default:
					_deviceType = DeviceType.CodeDevice_UsbVcom;
					break;
		}
	}
	#endregion
	#region Public


	public CommunicationMode DeviceCommunicationType
	{
		get; set;
	}
	/// <summary>
	/// Set only by constructors; the parameterless one leaves it null, which ToString then returns
	/// for Unknown devices.
	/// </summary>
	public string DeviceCode
	{
		get;
	}

	public string SerialNumber
	{
		get
		{
			return serialNumber;
		}
		set
		{
			serialNumber = value;
		}
	}
	#endregion

	#region Properties Access

	/// <summary>
	/// Each check is true when either the constructor's device type or the current ModelName
	/// matches, so parsing can change the result; the | operator evaluates both sides.
	/// </summary>
	public bool IsCR1500 => _deviceType == DeviceType.CR1500 | ModelName == "CR1500";
	public bool IsBaseA271 => _deviceType == DeviceType.BaseA271 | ModelName == "A271";
	public bool IsBaseA271FIPS => _deviceType == DeviceType.BaseA271FIPS | ModelName == "A271 FIPS";
	public bool IsCR950 => _deviceType == DeviceType.CR950 | ModelName == "CR950";
	public bool IsDongle => _deviceType == DeviceType.Dongle | ModelName == "BTDG27";
	public bool IsBase => IsDongle | IsBaseA271 | IsBaseA271FIPS;
	public bool IsUnknown => _deviceType == DeviceType.Unknown;
	public bool IsCR1100 => _deviceType == DeviceType.CR1100 | ModelName == "CR1100";
	public bool IsCR2700 => _deviceType == DeviceType.CR2700 | ModelName == "CR2700";
	public bool IsCR2700FIPS => _deviceType == DeviceType.CR2700FIPS | ModelName == "CR2700 FIPS";
	/// <summary>
	/// Prefix match: any ModelName starting with "CR820", such as "CR8200", counts.
	/// </summary>
	public bool IsCR8200 => _deviceType == DeviceType.CR8200 | ModelName.StartsWith("CR820");
	public bool IsCR5200 => _deviceType == DeviceType.CR5200 | ModelName.StartsWith("CR520");
	public bool IsCR806x => _deviceType == DeviceType.CR806x | ModelName.StartsWith("CR806");
	public bool IsCR807x => _deviceType == DeviceType.CR807x | ModelName.StartsWith("CR807");
	public bool IsReader => _deviceType == DeviceType.Reader;
	public bool IsOpen { get => open; set => open = value; }

	public bool IsAccessible { get => accessible; protected set => accessible = value; }

	public DeviceStatusOptions DeviceStatus
	{
		get
		{
			return deviceStatus;
		}
		set
		{
			this.deviceStatus = value;
		}
	}

	public bool IsAllowed { get; set; }

	public string DeviceName { get; set; }

	public string Status
	{
		get => status;
		set => status = value;
	}

	public string ModelName
	{
		get => modelName;
		set => modelName = value;
	}

	public byte[] BufferedContent { get; internal set; }

	public Version DecoderVersion { get; protected set; }

	public string DeviceSecurity { get; set; }
	public string ApplicationFirmwareVersion { get; set; }
	public string BootFirmwareVersion { get; set; }
	public string HasDisplay { get; set; }
	protected string Hardware { get; set; }
	public string RunningApp { get; set; }
	public string HardwareVersion { get; set; }
	protected string MaintenanceVersion { get; set; }
	public string RadioAddress { get; set; }
	public string RadioSoftDeviceVersion { get; set; }
	public string RadioName { get; set; }
	protected string CNumber { get; set; }
	public string OemID { get; set; }
	public string FlashVersion { get; set; }
	public string RootFileSystem { get; set; }
	public string OemDecode { get; set; }
	public string RawDeviceName { get; set; }
	#endregion

	public Dictionary<string, ReaderDevice> CreateFakeCodeDeviceCommCollectionObject(string parsingInfoID, string parseCommand)
	{
		// Requires " : " in the input; without it IndexOf returns -1 and Substring throws.
		var dName = parsingInfoID.Substring(0, parsingInfoID.IndexOf(" : ")).Trim();
		var doc = parsingInfoID;

		// Results gather in this collection during the call and are copied out before it is
		// cleared, so callers only get them from the return value.
		var collection = FakeCodeDeviceCommObj.DevicesList;
		var settingsXmlSubstring = parsingInfoID;

		var readerInfoDocument = new XmlDocument();

		if (doc.Contains("CodeDevices8200"))
		{
			if (doc.IndexOf(" : ") > 0)
			{
				// Splits "<xml> : name": e.g. "... : COM3" gives temp ": COM3", and Substring(2)
				// leaves "COM3" as the new name when the current name contains COM.
				var temp = doc.Substring(doc.IndexOf(" : ")).Trim();
				doc = doc.Substring(0, doc.IndexOf(" : ") + 1).Trim();
				if (this.DeviceName.Contains("COM") && temp.Length > 3)
				{
					this.DeviceName = temp.Substring(2).Trim();
				}

				dName = doc;
			}

			doc = doc.Replace("CodeDevices8200", "devices");//the "CodeDevices8200 elements must be replaced with the node name 'devices' in order for the single root node rule in XML to apply.
			dName = dName.Replace("CodeDevices8200", "devices");

			readerInfoDocument.LoadXml(doc);
			var deviceNames = new List<string>();

			// ParseMultipleDevices take string objects from doc
			var deviceTypes = ParseMultipleDevicesFromListString(readerInfoDocument, out deviceNames);

			// Without a '|' no devices are matched, and the method returns whatever the collection
			// already held; each piece is compared exactly, e.g. "CommunicationMode.UsbKeyboard".
			if (parseCommand.Contains("|"))
			{
				foreach (string commandpiece in parseCommand.Split('|'))
				{
					// Base-station mode claims both keyboard base stations and base-station
					// devices; matched entries leave the lists, so a later piece cannot claim them
					// again.
					if (commandpiece == "CommunicationMode.UsbKeyboardBaseStation")
					{
						FindAllReferencesToCommunicationMode(deviceTypes, commandpiece, collection, deviceNames, "Hid_KBBaseStation");
						FindAllReferencesToCommunicationMode(deviceTypes, commandpiece, collection, deviceNames, "Hid_BaseStationDevice");
					}

					if (commandpiece == "CommunicationMode.UsbKeyboard")
					{
						FindAllReferencesToCommunicationMode(deviceTypes, commandpiece, collection, deviceNames, "UsbKeyboard");
					}

					if (commandpiece == "CommunicationMode.UsbHid" || commandpiece == "CommunicationMode.UsbHidBaseStation")
					{
						FindAllReferencesToCommunicationMode(deviceTypes, commandpiece, collection, deviceNames, "Hid_Vendor");
					}
				}
			}

			// Copied into a new dictionary so that the Clear below does not empty the returned
			// result.
			var tempDictionary = new Dictionary<string, ReaderDevice>();
			foreach (var element in collection)
			{
				tempDictionary.Add(element.Key, element.Value);
			}

			collection.Clear();
			return tempDictionary;
		}

		if (doc.IndexOf(" : ") > 0)
		{
			// Starts at the ':' of the separator, so "<device>...</device> : COM3" gives the key
			// ": COM3"; without a separator the whole input is the key.
			settingsXmlSubstring = doc.Substring(doc.IndexOf(" : ") + 1).Trim();
		}

		this.DeviceName = settingsXmlSubstring;
		collection.Clear();//Temporary measure to satisfy CR2700 load button being able to be clicked twice in a row...likely a pool leak for something else.
		// Must run before the return line, which builds the returned device from the Hardware
		// value this parse sets; it also replaces the DeviceName set above.
		ParseDeviceInfo(parsingInfoID);
		this.terminalMessage = parsingInfoID;
		return new Dictionary<string, ReaderDevice>() { { settingsXmlSubstring, new ReaderDevice(CommunicationMode.UsbHid, this.Hardware) } };
	}

	/// <summary>
	/// Parses each devices/device node on its own &lt;device&gt; root, filling two parallel lists:
	/// deviceTypes[i] from ParseDeviceInfo and deviceNames[i] from the DEVICEINFO name lookup.
	/// FindAllReferencesToCommunicationMode relies on the indexes staying aligned.
	/// </summary>
	private List<string> ParseMultipleDevicesFromListString(XmlDocument doc, out List<string> deviceNames)
	{
		var deviceTypes = new List<string>();
		deviceNames = new List<string>();
		foreach (XmlNode n in doc.SelectNodes("devices/device"))
		{
			string node = "<device>" + n.InnerXml + "</device>";
			var parsedDeviceResult = ParseDeviceInfo(node);
			deviceTypes.Add(parsedDeviceResult);
			var parseResult = RetrieveDeviceField8200(doc, node, DEVICEINFO);
			// Placeholder names replace names with an empty ID, e.g. a Vcom_Port device with path
			// COM5 and no name or serial gives "VCOM5:  ID:" once trimmed.
			if (parseResult.Trim().Equals("VCOM5:  ID:"))
			{
				this.DeviceName = $"VCOM5 : ID: 000000000{counterTempName++}";
			}
			else if (parseResult.Trim().Equals("Dongle ID:"))
			{
				this.DeviceName = $"Dongle ID: 000000000{counterTempName++}";
			}
			else
			{
				this.DeviceName = parseResult;
			}

			deviceNames.Add(this.DeviceName);
		}

		return deviceTypes;
	}

	/// <summary>
	/// Moves every device of the matching type into the collection, keyed by device name, each as a
	/// new UsbKeyboardBaseStation device, which maps to CodeDevice_UsbVendor; a repeated name
	/// replaces the earlier entry.
	/// </summary>
	private void FindAllReferencesToCommunicationMode(List<string> deviceTypes, string communicationMode, ConcurrentDictionary<string, ReaderDevice> list, List<string> deviceNames, string matchingDeviceType)
	{
		if (deviceTypes.Contains(matchingDeviceType))
		{
			while (deviceTypes.Contains(matchingDeviceType))
			{
				var index = deviceTypes.IndexOf(matchingDeviceType);
				list[deviceNames[index]] = new ReaderDevice(CommunicationMode.UsbKeyboardBaseStation, this.Hardware);
				// Removing the entry from both lists lets IndexOf find the next match and keeps
				// the lists aligned.
				deviceTypes.RemoveAt(index);
				deviceNames.RemoveAt(index);
			}
		}
	}
	/// <summary>
	/// Uses the device type's enum name unless it is Unknown, then the DeviceCode string.
	/// </summary>
	public override string ToString()
	{
		if (this._deviceType != DeviceType.Unknown)
		{
			return $"{_deviceType}";
		}

		return DeviceCode;
	}


	/// <summary>
	/// Gets the device type.
	/// </summary>
	/// <param name="readerInfo">XML with the node containing the device type.</param>
	/// <returns>For Unknown, it returns the raw info read from the code reader device.</returns>
	protected string ParseDeviceInfo(string readerInfo)
	{
		var parsingInfoID = readerInfo;
		var readerInfoType = string.Empty; // Serial_Port for example...this is the same deviceType.ToString()

		//if sys_info=0x8002 cmd, then the XML returned has to be transformation to be parsed.
		//this transformation applies to all 72xx readers.
		if (readerInfo.IndexOf(" : ") > 0)
		{
			parsingInfoID = readerInfo.Substring(0, readerInfo.IndexOf(" : ") + 1).Trim();
			this.DeviceName = readerInfo.Substring(readerInfo.IndexOf(" : ") + 3).Trim();
			readerInfo = parsingInfoID;
		}

		try
		{
			// An INVAL response yields an empty type without touching the device fields.
			if (readerInfo.Contains("INVAL") && readerInfo.Contains("<Response"))
			{
				return string.Empty;
			}

			var readerInfoDocument = new XmlDocument();
			XmlNode node;
			// Returns from inside the loop with the first device's display name, so none of the
			// field parsing below runs; with no device nodes the type lookup below finds nothing
			// and the catch returns an empty string.
			if (parsingInfoID.Contains("CodeDevices8200"))
			{
				parsingInfoID = parsingInfoID.Replace("CodeDevices8200", "devices");//the "CodeDevices8200 elements must be replaced with the node name 'devices' in order for the single root node rule in XML to apply.
				readerInfo = readerInfo.Replace("CodeDevices8200", "devices");
				readerInfoDocument.LoadXml(parsingInfoID);

				// ParseMultipleDevices take string objects from doc - only parse the first one since this is just for name search
				foreach (XmlNode x in readerInfoDocument.SelectNodes("devices/device"))
				{
					string xNode = "<device>" + x.InnerXml + "</device>";
					return RetrieveDeviceField8200(readerInfoDocument, xNode, DEVICEINFO);
				}
			}
			else
			{
				// Wraps a single device in a <devices> root so the same XPath works for both input
				// shapes.
				parsingInfoID = "<devices>" + parsingInfoID + "</devices>";
			}

			readerInfoDocument.LoadXml(parsingInfoID);
			node = readerInfoDocument.SelectSingleNode("/devices/device/type");
			// A missing type element throws here; the catch then returns an empty string and keeps
			// any fields already set.
			var nodeType = node.InnerText;

			// Reloads readerInfoDocument with the unwrapped device XML; the name set here is
			// replaced at the end when parsing succeeds.
			this.DeviceName = RetrieveDeviceField8200(readerInfoDocument, readerInfo, DEVICEINFO);

			readerInfoType = nodeType;

			// The document is reused for the fixed settings, so readerInfo has to be reloaded
			// before the device path is read below.
			parsingInfoID = fakeSettingsBaseStation;

			readerInfoDocument.LoadXml(parsingInfoID);

			// UsbBaseStation reads MI and BT attributes; every other type reads RD attributes
			// through CodeDevice.RetrieveDeviceField8200.
			if (readerInfoType == "UsbBaseStation")
			{
				this.SerialNumber = RetrieveDeviceField8200(readerInfoDocument, "SN", "MI");
				this.ApplicationFirmwareVersion = RetrieveDeviceField8200(readerInfoDocument, "VS", "BT");
				this.BootFirmwareVersion = RetrieveDeviceField8200(readerInfoDocument, "BO", "BT");
				this.ModelName = RetrieveDeviceField8200(readerInfoDocument, "MT", "BT");
				this.HasDisplay = "No Display Devices";
				this.Hardware = RetrieveDeviceField8200(readerInfoDocument, "MD", "BT");
				this.HardwareVersion = RetrieveDeviceField8200(readerInfoDocument, "HW", "BT");
				this.MaintenanceVersion = RetrieveDeviceField8200(readerInfoDocument, "BV", "BT");
				this.RadioAddress = RetrieveDeviceField8200(readerInfoDocument, "BA", "BT");
				this.RadioSoftDeviceVersion = RetrieveDeviceField8200(readerInfoDocument, "SD", "BT");
				this.RadioName = RetrieveDeviceField8200(readerInfoDocument, "AN", "BT");
				this.CNumber = RetrieveDeviceField8200(readerInfoDocument, "FT", "BT");
			}
			else
			{
				this.SerialNumber = RetrieveDeviceField8200(readerInfoDocument, "SN", "RD");
				this.ApplicationFirmwareVersion = RetrieveDeviceField8200(readerInfoDocument, "VS", "RD");
				this.BootFirmwareVersion = "NA";
				this.RunningApp = RetrieveDeviceField8200(readerInfoDocument, "running", "RD");
				this.OemID = RetrieveDeviceField8200(readerInfoDocument, "HR", "RD");
				this.ModelName = RetrieveDeviceField8200(readerInfoDocument, "MD", "RD");
				this.HasDisplay = "No Display Devices";
				this.FlashVersion = "NA";
				this.Hardware = RetrieveDeviceField8200(readerInfoDocument, "HR", "RD");
				this.HardwareVersion = RetrieveDeviceField8200(readerInfoDocument, "HR", "RD");
				this.MaintenanceVersion = RetrieveDeviceField8200(readerInfoDocument, "maint_ver", "RD");
				this.RootFileSystem = "NA";
				this.OemDecode = RetrieveDeviceField8200(readerInfoDocument, "DV", "RD");
				this.CNumber = RetrieveDeviceField8200(readerInfoDocument, "TY", "RD");
			}

			try
			{
				// Normalizes e.g. "CD(1.2.3-45)" to "1.2.3": lowercase, drop "cd(" and ")", cut at
				// the last '-'. Any exception, including a null OemDecode, leaves DecoderVersion
				// at 0.0.
				var oemDecodeValue = this.OemDecode.ToLower().Replace("cd(", "").Replace(")", "");

				if (oemDecodeValue.Contains("-"))
				{
					oemDecodeValue = oemDecodeValue.Substring(0, oemDecodeValue.LastIndexOf("-", StringComparison.Ordinal));
				}

				oemDecodeValue = oemDecodeValue.Trim();
				this.DecoderVersion = oemDecodeValue.ToVersion();
			}
			catch
			{
				this.DecoderVersion = new Version();
			}

			var deviceName = string.Empty;

			// Each type sets a display prefix and RawDeviceName; Vcom_Port, Hid_KBBaseStation and
			// Hid_Vendor fill an empty ModelName or SerialNumber with fixed defaults, and unlisted
			// types force both.
			if ("Serial_Port" == readerInfoType)
			{
				this.ModelName = "CR1500";

				// Needs a single <device> root; if path is absent, node.InnerText below throws and
				// the catch skips setting DeviceName and IsAllowed.
				readerInfoDocument.LoadXml(readerInfo);
				node = readerInfoDocument.SelectSingleNode("/device/path");
				if (node != null)
				{
					deviceName = node.InnerText + ": " + this.ModelName;
				}

				this.RawDeviceName = node.InnerText;
			}
			else if ("Vcom_Port" == readerInfoType)
			{
				string name = "CR1500";
				if (this.ModelName != string.Empty)
				{
					name = this.ModelName;
				}

				this.ModelName = name;

				string sn = "1060032456";
				if (this.SerialNumber != string.Empty)
				{
					sn = this.SerialNumber;
				}

				this.SerialNumber = sn;

				readerInfoDocument.LoadXml(readerInfo);
				node = readerInfoDocument.SelectSingleNode("/device/path");
				if (node != null)
				{
					// E.g. path COM4 with empty model and serial ends as "VCOM4: CR1500 ID:
					// 1060032456" after the final name line.
					deviceName = "V" + node.InnerText + ": " + this.ModelName;
				}

				this.RawDeviceName = node.InnerText;
			}
			else if ("Usb_Hid_Bt" == readerInfoType)
			{
				deviceName = "USB BT HID: ";
				this.RawDeviceName = "USB BT HID";
			}
			else if ("Socket_Port" == readerInfoType)
			{
				deviceName = "NET: ";
				this.RawDeviceName = "NET";
			}
			else if ("Hid_BaseStation" == readerInfoType)
			{
				deviceName = this.ModelName;
				this.RawDeviceName = "Hid BaseStation";
			}
			else if ("Hid_BaseStationDevice" == readerInfoType)
			{
				deviceName = this.ModelName;
				this.RawDeviceName = "Hid BaseStationDevice";
			}
			else if ("Hid_KBBaseStation" == readerInfoType)
			{
				var sn = "1090000048";
				if (this.SerialNumber != string.Empty)
				{
					sn = this.SerialNumber;
				}

				var name = "A271";
				if (this.ModelName != string.Empty)
				{
					name = this.ModelName;
				}

				this.ModelName = name;

				this.SerialNumber = sn;

				deviceName = this.ModelName;
				this.RawDeviceName = "Hid BaseStationDevice";
			}
			else if ("Hid_Vendor" == readerInfoType)
			{
				var sn = "1060032456";
				if (this.SerialNumber != string.Empty)
				{
					sn = this.SerialNumber;
				}

				var name = "CR1500";
				if (this.ModelName != string.Empty)
				{
					name = this.ModelName;
				}

				this.SerialNumber = sn;

				this.ModelName = name;
				deviceName = name;
				this.RawDeviceName = "USB HID";
			}
			else
			{
				this.ModelName = "CR1500";
				this.SerialNumber = "1060032456";
				deviceName = this.ModelName;
				this.RawDeviceName = "USB HID";
			}

			// IsAllowed becomes true only when parsing gets this far.
			this.DeviceName = deviceName + " ID: " + this.SerialNumber;
			this.IsAllowed = true;
		}
		catch (Exception)
		{
		}

		return readerInfoType; // The enumeration is based on the string since '_' is not allowed in the enumerator element names.
	}

	private string RetrieveDeviceField8200(XmlDocument doc, string nodeInformation, string attributeName)
	{
		string returnValue;
		// With DEVICEINFO it loads nodeInformation into doc, replacing its content, reads
		// device/type and builds a display name; any other attribute name is handed to
		// CodeDevice.RetrieveDeviceField8200.
		if (attributeName == DEVICEINFO)
		{
			// Clearing first means the path-based and default names start from empty text, e.g.
			// Serial_Port with path COM3 gives "COM3:  ID: " plus the current SerialNumber.
			this.DeviceName = string.Empty;
			// Strips the wrapper so the device XML has a single <device> root.
			if (nodeInformation.Contains("<devices>"))
			{
				nodeInformation = nodeInformation.Replace("<devices>", "");
				nodeInformation = nodeInformation.Replace("</devices>", "");
			}

			doc.LoadXml(nodeInformation);

			var node = doc.SelectSingleNode("device/type");
			var readerInfoType = node.InnerText;

			string deviceName;
			if ("Serial_Port" == readerInfoType)
			{
				doc.LoadXml(nodeInformation);
				node = doc.SelectSingleNode("device/path");
				deviceName = node.InnerText + ": " + this.DeviceName;
				this.RawDeviceName = node.InnerText;
			}
			else if ("Vcom_Port" == readerInfoType)
			{
				doc.LoadXml(nodeInformation);
				node = doc.SelectSingleNode("device/path");
				deviceName = "V" + node.InnerText + ": " + this.DeviceName;
				this.RawDeviceName = node.InnerText;
			}
			else if ("Usb_Hid_Bt" == readerInfoType)
			{
				deviceName = "USB BT HID: ";
				this.RawDeviceName = "USB BT HID";
			}
			else if ("Socket_Port" == readerInfoType)
			{
				deviceName = "NET: ";
				this.RawDeviceName = "NET";
			}
			else if ("Hid_BaseStation" == readerInfoType)
			{
				this.ModelName = "CR2700";
				deviceName = this.ModelName;
				this.RawDeviceName = "Hid BaseStation";
			}
			else if ("Hid_BaseStationDevice" == readerInfoType)
			{
				this.ModelName = "Dongle";
				deviceName = this.ModelName;
				this.RawDeviceName = "Hid BaseStationDevice";
			}
			else if ("Hid_KBBaseStation" == readerInfoType)
			{
				// SerialNumber is instance state, so this value also appears in names built later
				// by this instance.
				this.ModelName = "A271";
				this.SerialNumber = "1090000048";
				deviceName = this.ModelName;
				this.RawDeviceName = "USB HID";
			}
			else
			{
				// DeviceName was cleared above, so the result is " ID: " followed by the serial.
				deviceName = this.DeviceName;
				this.RawDeviceName = "USB HID";
			}

			this.DeviceName = deviceName + " ID: " + this.SerialNumber;

			returnValue = this.DeviceName;
		}
		else
		{
			returnValue = CodeDevice.RetrieveDeviceField8200(doc, nodeInformation, attributeName);
		}

		return returnValue;
	}



}
