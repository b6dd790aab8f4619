/*
 * Wraps a ReaderDevice as a template whose SerialNumber, DeviceName and ModelName hide the base
 * ones; the copy constructor sets the base values and RefreshReaderInfo copies them up, parsing
 * the serial as an int.
 */
using System;

namespace Bravilio.Mvvm.Domain;
using System.Collections.Concurrent;

[Serializable]
public class TemplateCodeDevice : ReaderDevice, ICodeDeviceComm
{
	CodeDeviceFactory deviceFactory = new CodeDeviceFactory();

	public TemplateCodeDevice()
	{
		// Placeholder serial: e.g. a counter of 5 gives 2147483642.
		this.SerialNumber = (int.MaxValue - CodeDeviceFactory.temporalCounter);
		this.DeviceName = "ReaderDevice : " + SerialNumber.ToString();
		this.ModelName = "ReaderDevice";
	}


	public TemplateCodeDevice(ReaderDevice setupInfo)
	{
		base.SerialNumber = setupInfo.SerialNumber;
		base.DeviceName = setupInfo.DeviceName;
		base.ModelName = setupInfo.ModelName;
		RefreshReaderInfo();
	}

	public new int SerialNumber
	{
		get; set;
	}
	
	public new string DeviceName
	{
		get; set;

	}
	
	public new string ModelName
	{
		get; set;

	}

	public bool RefreshReaderInfo()
	{
		var tempCounter = (int.MaxValue - CodeDeviceFactory.temporalCounter);
		// A non-numeric base serial leaves the int SerialNumber unchanged.
		if (int.TryParse(base.SerialNumber, out tempCounter))
		{
			this.SerialNumber = tempCounter;
		}

		this.DeviceName = base.DeviceName;
		this.ModelName = base.ModelName;
		return this.IsAllowed;
	}

	public int TerminalSendData(string cmd)
	{
		if (!this.IsOpen)
			return -1;

		return 0;
	}
}
