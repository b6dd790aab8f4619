using System;
using System.Windows;
using System.Security;
using System.Xml.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Globalization;
using ResourceLibrary;
using System.Data;
using System.IO;
using System.ComponentModel;
using System.Linq;
using ResourceLibrary.LocalResources;
using System.Windows.Media.Animation;
using System.Text;
using Bravilio.Mvvm.Configuration;

namespace Bravilio.Mvvm.Domain
{
	/// <summary>
	/// Provides all the functionality to configure the DL settings
	/// associated with LS reader. 
	/// </summary>
    
    public partial class ConfigurationManager : Window
	{
		/// <summary>
		/// This method adds the missing Config-List.Item to the 
		/// "Output Tab", which was removed from the view when the Reader
		/// default settings are loaded and compared w/ the user
		/// selected Config-List.Items        
		/// </summary>
		/// <param name="item">Config List.Item that was removed from "Output Tab"</param>
		private void ConfigUIUpdateOnOutputListChange(ConfigurationManager.ConfigListItem item)
		{
			try
			{
				Dictionary<string, DefaultControls> dicDefaultCtrls;
				string sTrack = string.Empty;
				bool currentState = false;
				CheckBox chkBox;
				RadioButton rdoBtn;
				ComboBoxItem crbModeCBXItem;
                
				// The XML defaults are used when the XML file is the current default source;
				// otherwise the defaults read from the reader are used.
				dicDefaultCtrls = IsXMLCurrentDefault ? _configXMLDefaultControls : _configReaderDefaultControls;
				if (item.DisplayControl is CheckBox)
				{
					chkBox = ((CheckBox)item.DisplayControl);
					sTrack = ((List<Setting>)chkBox.DataContext).First().OptionID;

					if (dicDefaultCtrls.ContainsKey(sTrack))
					{
						// Checkbox defaults are stored as 1 or 0, and any non-zero value counts as
						// checked.
						currentState = dicDefaultCtrls[sTrack].DefaultValue != 0;
						chkBox.IsChecked = currentState;
					}
				}
				else if (item.DisplayControl is RadioButton)
				{
					rdoBtn = ((RadioButton)item.DisplayControl);
					sTrack = ((List<Setting>)rdoBtn.DataContext).First().OptionID;
					// The first exception mode cannot be restored as a default. It is cleared, and
					// the CommNoChange radio button is selected in its place.
					if (sTrack == ConfigExcepModes[0])
					{
						rdoBtn.IsChecked = false;
                        ((RadioButton)_configAllControls["CommNoChange"].First()).IsChecked = true;
					}
					else if (dicDefaultCtrls.ContainsKey(sTrack))
					{
						currentState = dicDefaultCtrls[sTrack].DefaultValue != 0;
						((RadioButton)dicDefaultCtrls[sTrack].Item).IsChecked = currentState;
					}//if
				}
				else if (item.DisplayControl is ComboBoxItem)
				{
					crbModeCBXItem = (ComboBoxItem)item.DisplayControl;
					sTrack = ((List<Setting>)crbModeCBXItem.DataContext).First().OptionID;
					if (dicDefaultCtrls.ContainsKey(sTrack))
					{
						((ComboBoxItem)dicDefaultCtrls[sTrack].Item).IsSelected = (dicDefaultCtrls[sTrack].DefaultValue == 0);
					}
				}
				else if (item.DisplayControl is Slider)
				{
					Slider slider;
					slider = (Slider)item.DisplayControl;
					sTrack = ((List<Setting>)slider.DataContext).First().OptionID;
					if (dicDefaultCtrls.ContainsKey(sTrack))
					{
						slider.Value = dicDefaultCtrls[sTrack].DefaultValue;
					}
				}//else

				// The item is removed from the output list only after its control has been reset.
				// If any step above throws, the item stays in the list and only a message box is
				// shown.
				currentViewSelectedItem.Items.Remove(item);
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}//ConfigUIUpdateOnOutputListChange        

		/// <summary>
		/// Invoked when Clear Both Prefix and Suffix button - On configuration settings tab is clicked.
		/// </summary>
		/// <param name="sender">Object. Event Source</param>
		/// <param name="e">RoutedEventArgs</param>
		private void clearAllButton_Config_Click(object sender, RoutedEventArgs e)
		{
			// The IsPrefix test is true for every item, so this filter keeps all items that are
			// not bold. The Cast throws if the list holds any other item type.
			List<ConfigPSListItem> psListItems = (currentViewSelectedItem.Items.Cast<ConfigPSListItem>()).Where(i => i.PSFontWeight != "Bold" && (i.IsPrefix == true || i.IsPrefix == false)).ToList();
			// When the first item is the output text format entry, only the prefix and suffix are
			// cleared and the output tracks are left alone.
			if (currentViewSelectedItem.Items.Count > 0 && currentViewSelectedItem.Items[0] == configOutputTextFormat)
			{
				if (psListItems.Count > 0 && MessageBoxResult.Yes == MessageBox.Show(MainWindowRes.PSClearListItems, ResourceLibrary.Brand.Properties.Resources.WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question))
				{
					ConfigClearPSListBoxItems(ConfigPSState.Both);
				}
				return;
			}
			if (psListItems.Count > 0 || currentViewSelectedItem.Items.Count > 0)
			{
                    
				if (MessageBoxResult.Yes == MessageBox.Show(MainWindowRes.DFDClearListItems, ResourceLibrary.Brand.Properties.Resources.WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question))
				{
					ConfigClearPSListBoxItems(ConfigPSState.Both);//Clears out Prefix, Suffix on Main Window
					// DisplayDefault is turned off around the removal so that default tracks are
					// not put back while clearing. It must be turned back on afterwards.
					DisplayDefault = false;//Do not populate existing already saved default tracks
					ConfigRemoveAllFromOutputTextTab(null, true);
					DisplayDefault = true; //enable populating default record tracks
				}
			}//if
		}

		#region Prefix and Suffix Formatters

		/// <summary>
		/// method removes the Scanner specific output control codes 
		/// from binary String e.g.:111e616e2f010904 or 111e616e2f04
		/// </summary>
		/// <param name="psString">PS String received from Scanner config query</param>
		/// <returns>String w/o scanner codes</returns>
		internal string RemoveCodeXMLStringsFromURIEncodedPS(string psString)
		{
			bool IsDone = false;
			string strEscChar = "%01X%1ean/";//%01X followed by %1ean/ HEX Trailing forward slash
			string strEscEnd = "%04";//Signifies end of element string. 
			do
			{
				// A marker at index 0 is treated as not found, because the test below needs a
				// positive index.
				int iRefOneEscChar = psString.IndexOf(strEscChar);
				int iRefHexIndex = -1;
                    
					if(iRefOneEscChar>0)
					{
						iRefHexIndex = psString.IndexOf(strEscEnd, iRefOneEscChar);
					}else
					{
						IsDone = true;
					}
				if (iRefOneEscChar > 0 && iRefHexIndex > 0)
				{
					string firstHalfString = psString.Substring(0, iRefOneEscChar);
					// Only the marker is removed. The text between the marker and the next "%04"
					// is kept, and the "%04" is kept in secondHalfString. Example:
					// "A%01X%1ean/%09%04" becomes "A%09%04".
					string middleString = psString.Substring(iRefOneEscChar, iRefHexIndex - iRefOneEscChar).Replace(strEscChar, "");
					string secondHalfString = psString.Substring(iRefHexIndex);
					psString = firstHalfString + middleString + secondHalfString;
				}
				else
				{
					// This loop ends when no marker is found after index 0, or when a marker has
					// no "%04" after it. Each pass removes one marker, so the loop always
					// finishes.
					IsDone = true;
				}
			} while (!IsDone);
			return psString;
		}//RemoveCodeXMLStringsFromURIEncodedPS

		
		/// <summary>
		/// Method creates a string from a binary string received from Scanner query.
		/// Also it is adding  the codes for differentiate between three settings:
		/// 1)prefix char, 2)syffix char and 3)no prefix or syffix char
		/// </summary>
		/// <param name="settings">String:Scanner response to query for prefix or suffix</param>
		/// <returns>Control Character String</returns>
		/// <example>
		/// Example 1: Query response received from scanner = "111e616e2f010904"
		/// "11" - is internal scanner/SDK specific codes
		/// "1e" - control code for ASCII file separator.Signifies that this is the beginning of an element
		/// Tab - HEX
		/// "01" - escape character  written to an external system in addtion to the binary data when scan data is to be batched.
		/// "58" - X Character that means a hexadecimal byte-value
		/// "09" - ascii TAB
		/// Hex to Ascii-> see http://www.asciitable.com/
		/// "1e616e2f" - End of string for internal scanner/SDK specific codes: e,a,n,/
		/// Example 2. No prefix: Query response received from scanner = "111e616e2f04" (no control code).
		/// </example>
		private string ConvertBinaryPrefixSuffixSettingsToString(string settings, bool prefixString)
		{
			bool isAllCodesCorrect = true;
			int i = 0;
			string settingString = null;
			string sectionSettings;
			string sectionStart = "01581e616e2f";
			while (i < settings.Length)
			{
				// The section marker only counts when it starts exactly at i; a marker found later
				// in the string is not taken here, and the two-character copy in the else branch
				// handles position i instead.
				if (i == settings.IndexOf(sectionStart, i))
				{
					i += sectionStart.Length;
					// The end code is searched from just past the marker, so "04" inside the
					// marker itself cannot end the section early. The search is not aligned to
					// two-character boundaries, so the digit pair ending one byte and starting the
					// next can match as well.
					int iEscInd = settings.IndexOf("04", i);
					if (iEscInd != -1)
					{
						sectionSettings = settings.Substring(i, iEscInd - i);
						if (sectionSettings != null)
						{
							// The section body must be a value of _dicConfigPS; its key is written
							// out in place of the raw hex. An unknown body abandons the whole
							// conversion and makes the method return null.
							string key = DLUtility.GetKey(_dicConfigPS, sectionSettings);
                            
							if (!string.IsNullOrEmpty(key))
							{
								// Each decoded section is closed with "%04", the same end code
								// that RemoveCodeXMLStringsFromURIEncodedPS looks for.
								settingString += key + "%04";
								// Resumes right after the two characters of the "04" end code.
								i = iEscInd + 2;
								continue;
							}
							else
							{
								isAllCodesCorrect = false;
								break;
							}
						}
						else
						{
							isAllCodesCorrect = false;
							break;
						}
					}
					else
					{
						isAllCodesCorrect = false;
						break;
					}
				}
				else
				{
					// Bytes outside a section are copied as "%" plus two hex digits, so "09"
					// becomes "%09". An odd-length input throws here when only one character is
					// left.
					sectionSettings = settings.Substring(i, 2);
					if (sectionSettings != null)
					{
						settingString += '%' + sectionSettings;
						i = i + 2;
					}
					else
					{
						isAllCodesCorrect = false;
						break;
					}
				}
			}

			// The split flag is set only on a full decode. ParseReaderConfigSettings clears it
			// before the call, so a failed decode leaves it false.
			if (isAllCodesCorrect)
			{
				if (prefixString)
					PrefixDoSplit = true;
				else
					SuffixDoSplit = true;

				// A full decode of an empty input yields "" rather than null. Callers use
				// IsNullOrEmpty, so both results fall back to raw two-character splitting.
				if (settingString != null)
				{
					return settingString;
				}
				else
				{
					return "";
				}
			}
			// Null tells the caller that at least one section could not be decoded.
			return null;
		}
		#endregion

		/// <summary>
		/// Method parses scanner "Custom Default Settings", "Custom \n" and "Additional" settings in binary format
		/// The method decodes the binary of tracks, prefix amd suffix and stores them in respective variables
		/// </summary>
		/// <param name="settings"></param>    
		private void ParseReaderConfigSettings(string settings)
		{
			try
			{
                
				// A bare "e" or "d" is an error or empty reply from the reader, and it is ignored
				// without changing any state.
				if (settings == "e" || settings == "d")
					return;
				if (configStngQuery == ConfigReaderStngQuery.Additional)
				{
					if (settings.Contains("LanguageName"))
					{
						string languageLoc = "LanguageName=";
						// Takes all text after "LanguageName=" and keeps the file name without its
						// extension as the keyboard profile.
						_additionalStngs[AdditionalSettings.KeyboardProfile] = Path.GetFileNameWithoutExtension(settings.Substring(settings.IndexOf(languageLoc) + languageLoc.Length).Trim());
						//keyboard file name e.g. :109Keybase05.kbd
						//Associate the System Keyboard File to the correct language name
						if (string.IsNullOrEmpty(_additionalStngs[AdditionalSettings.KeyboardProfile]) || string.Compare(_additionalStngs[AdditionalSettings.KeyboardProfile], "Custom", true) == 0)
						{
							_additionalStngs[AdditionalSettings.KeyboardProfile] = "English";
						}
					}//if
					return;
				}

				if (configStngQuery == ConfigReaderStngQuery.DefPrefix || configStngQuery == ConfigReaderStngQuery.DefSuffix)
				{

					bool isDefPrefix = configStngQuery == ConfigReaderStngQuery.DefPrefix ? true : false;

					if (settings.Contains("Invalid File"))
					{
						//Scanner does not have a default prefix/suffix
						_configDefPSStatus = _configDefPSStatus & (isDefPrefix ? ~ConfigReaderDefPSStatus.DefPrefixSupported : ~ConfigReaderDefPSStatus.DefSuffixSupported);
						return;
					}

					//<default>prefix<ali/>0181</default>
					//<default>prefix<ali/>0005455445737420</default>

					settings = settings.Substring(1);
					if (settings.Contains("an/"))
					{
						// Keeps only two characters, starting at index 5 of the reply with its
						// first character already dropped. This throws when fewer than seven
						// characters are left.
						settings = settings.Substring(5, 2);
						string[] psArry = ConfigParseDefPrefixSuffix(settings);
						foreach (string value in psArry)
						{
							if (!string.IsNullOrEmpty(value))
							{
								ConfigPSListItem lvi = new ConfigPSListItem();
								// Known codes become list items through their dictionary key. Any
								// other value becomes a free-text item.
								if (_dicConfigPS.ContainsValue(value))
								{
									lvi = AddConfigPSItem(DLUtility.GetKey(_dicConfigPS, value));
								}
								else
								{
									lvi = AddConfigFreeTexField(value);
								}

								lvi.IsPrefix = isDefPrefix;
								configDefPSList.Add(lvi);
							}
						}
					}
					return;
				}


				//Query Response string will have one of the following formats:
				//e - for error or no response
				//<customdefaults version="3"><default>prefix<ali/>0181</default><default>suffix<ali/>00</default></customdefaults>
				//<prefix>02</prefix><suffix>03</suffix>

				settings = settings.Substring(1);//remove the 'd' that is returned from the scanner command
				// "ap/" is taken to be part of a leading "<pap/", which is five characters long,
				// so only its first five characters are dropped.
				if (settings.Contains("ap/"))
				{
					settings = settings.Substring(5);//Remove the following from the string "<pap/"
				}
				// A reply whose first remaining character is 'e' is an error, and it marks the
				// whole settings fetch as failed.
				if (!string.IsNullOrEmpty(settings) && settings[0] != 'e')
				{                    
					//Remove any additional 'd' from the front
					string strResponse = settings.TrimStart(new char[] { 'd' });
					// Trailing NUL characters from the device buffer are removed before parsing.
					strResponse = strResponse.TrimEnd(new char[] { '\0' });
					if (!string.IsNullOrEmpty(strResponse))
					{
						if (strResponse.Contains("</prefix>"))
						{
							// Throws if "<prefix>" is missing even though "</prefix>" is present.
							// The catch then only shows a message box.
							string strBinaryPrefix = strResponse.Split(new string[] { "<prefix>" }, StringSplitOptions.None)[1].Split(new string[] { "</prefix>" }, StringSplitOptions.None)[0].Trim();
							int iPrefixStrIndx = 0;
							string sPrefixElement = null;
							configPrefixList.Clear();
							// Cleared before decoding so that only a successful decode sets the
							// flag again.
							PrefixDoSplit = false;

							string prefixString = ConvertBinaryPrefixSuffixSettingsToString(strBinaryPrefix, true);

							if (!string.IsNullOrEmpty(prefixString))
							{
								configPrefixList.Add(prefixString);
							}
							else
							{
								// Fallback: the raw hex is stored as two-character elements.
								// Substring never returns null, so the null check has no effect,
								// and an odd length throws.
								while (iPrefixStrIndx < strBinaryPrefix.Length && (sPrefixElement = strBinaryPrefix.Substring(iPrefixStrIndx, 2)) != null)
								{
									configPrefixList.Add(sPrefixElement);
									iPrefixStrIndx += 2;
								}
							}
						}
						else if (strResponse.Contains("</suffix>"))
						{
							string strBinarySuffix = strResponse.Split(new string[] { "<suffix>" }, StringSplitOptions.None)[1].Split(new string[] { "</suffix>" }, StringSplitOptions.None)[0].Trim();
							int iSufflxStrIndx = 0;
							string sSuffixElement = null;
							configSuffixList.Clear();
							SuffixDoSplit = false;

							string suffixString = ConvertBinaryPrefixSuffixSettingsToString(strBinarySuffix, false);

							if (!string.IsNullOrEmpty(suffixString))
							{
								configSuffixList.Add(suffixString);
							}
							else
							{
								while (iSufflxStrIndx < strBinarySuffix.Length && (sSuffixElement = strBinarySuffix.Substring(iSufflxStrIndx, 2)) != null)
								{
									configSuffixList.Add(sSuffixElement);
									iSufflxStrIndx += 2;
								}
							}
						}
						else if (configStngQuery == ConfigReaderStngQuery.Default || configStngQuery == ConfigReaderStngQuery.Current)
						{
							//1) "88 02 00 01 00 01 00 01 2f 1e 00 03 01 0f 00 01 01 07 00 ff 01 01 06 01 00 04 01 02 00 03 00 03 06 02 08 02 00 08 03 00"                        
							Dictionary<int, string> dic = configStngQuery == ConfigReaderStngQuery.Default ? _regReaderDefaults : _regReaderCurrent;
							string[] splitChars = strResponse.Split(new char[] { ' ' });
							if (splitChars.Count() > 0)
							{
								for (int count = 0; count < splitChars.Count(); count++)
								{   //After Protocol folder = 27
									// At index 27, a value of "8" is stored as "2".
									if (count == 27 && splitChars[count].Equals("8"))
									{   // 00. Protocol technophase is 2 instead of 1. So changed the value to 2.
										splitChars[count] = "2";
									}
									// Keys are the positions of the space-separated tokens, so
									// token 0 is stored under key 0.
									dic[count] = splitChars[count];
								}
							}
						}
					}
				}
				else
				{
					GetConfigState = ConfigGetSettingsState.Failed;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Splits the prefix or suffix of a reader response into
		/// two-character elements and stores them in the prefix
		/// or suffix list.
		/// </summary>
		/// <param name="response"></param>
		/// <param name="isPrefix"></param>
		private void ParseReaderConfigPStoList(string response, bool isPrefix)
		{
			string sSubSrtng;
			if (isPrefix)
			{
				// Expects the reply to contain both tags; otherwise indexing [1] throws. There is
				// no catch in this method.
				sSubSrtng = response.Split(new string[] { "<prefix>" }, StringSplitOptions.None)[1].Split(new string[] { "</prefix>" }, StringSplitOptions.None)[0].Trim();
				configPrefixList.Clear();
            
			}
			else
			{
				sSubSrtng = response.Split(new string[] { "<suffix>" }, StringSplitOptions.None)[1].Split(new string[] { "</suffix>" }, StringSplitOptions.None)[0].Trim();
				configSuffixList.Clear();                
			}
            
			int iSubSrtngIndx = 0;
			string sSubElmnt;
			// Splits the text into pairs of characters; an odd length throws on the last pair.
			while (iSubSrtngIndx < sSubSrtng.Length && (sSubElmnt = sSubSrtng.Substring(iSubSrtngIndx, 2)) != null)
			{
				if (isPrefix)
				{
					configPrefixList.Add(sSubElmnt);
				}
				else
				{
					configSuffixList.Add(sSubElmnt);
				}
				iSubSrtngIndx += 2;
			}
		}        

		/// <summary>
		/// Method updates the defualt tracks, altough from a dictionary
		/// not the XML file        
		/// </summary>
		/// <param name="readerSettings">Dictionary.Key = index to respective character w/ in the query scanner response
		/// Dictionary.Value - The value associated w/ index character in query response</param>
		private void ConfigUpdateDefaultCtrls(Dictionary<int, string> readerSettings)
		{
			try
			{
				foreach (var key in _configAllControls.Keys)
				{
					// CommNoChange is a UI-only choice with no reader setting behind it.
					if (key.Equals("CommNoChange")) { continue; }//skip this radio button
					foreach (Control control in _configAllControls[key])
					{
						List<Setting> listSetting = (List<Setting>)control.DataContext;
						List<Setting> formattedSettings = ConfigFormatReaderSetting(control, listSetting, false, readerSettings, true);

						if (control is CheckBox)
						{
							bool roundedSwitchChk = IsConfigCheckBoxChecked(formattedSettings, true);

							//One-time save of all CheckBoxes Defaults
							if (!_configReaderDefaultControls.ContainsKey(key))
							{
								_configReaderDefaultControls.Add(key, new DefaultControls(control, (roundedSwitchChk == true ? 1 : 0)));
							}//if
							else
							{
								_configReaderDefaultControls[key] = new DefaultControls(control, (roundedSwitchChk == true ? 1 : 0));
							}//else

							CheckBox chk = (CheckBox)control;
							// The break also exits the inner loop, so only the first control under
							// a checkbox key is looked at.
							if (chk.IsChecked == roundedSwitchChk)
								break;

							chk.IsChecked = roundedSwitchChk;
							chk.Content = GetConfigStringLocale(listSetting[0].ItemID);
							if (roundedSwitchChk)
							{
								// The label gets a locale suffix that shows whether the default is
								// checked or unchecked.
								chk.Content += GetConfigStringLocale("uiDefaultChecked", ConfigSettingsLocale.Text, true);
							}
							else
							{
								chk.Content += GetConfigStringLocale("uiDefaultUnchecked", ConfigSettingsLocale.Text, true);
							}
							break;
						}
						else if (control is Slider)
						{   //121 Code - Should not need to check for preset tracks anymore, since those controls do not
							//have their DataContext set to List<Settings>, rather a simple "OptionID" string                            
							int iAddr = int.Parse(formattedSettings[0].AddrNValues[0].Address, NumberStyles.HexNumber);
							// Slider defaults are stored as whole values taken from the formatted
							// setting.
							int iDefVal = GetConfigItemTrackValue(formattedSettings, true, _configSliderDecNMultiplier[key].DecimalValue);

							//One-time save of all Slider Defaults
							if (!_configReaderDefaultControls.ContainsKey(key))
							{
								_configReaderDefaultControls.Add(key, new DefaultControls(control, iDefVal));
							}//if
							else
							{
								_configReaderDefaultControls[key] = new DefaultControls(control, iDefVal);
							}//else
						}
						else
						{
							// A radio button or ComboBox item is the default only when every one
							// of its settings matches the reader values.
							if (!listSetting.Except(formattedSettings, new SettingComparer()).Any())
							{
								if (control is RadioButton)
								{
									//Remove default marking from current default RadioButton
									if (_configXMLDefaultControls.ContainsKey(key))
									{
										((RadioButton)_configXMLDefaultControls[key].Item).Content = ((RadioButton)_configXMLDefaultControls[key].Item).Content.ToString().Replace(GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true), string.Empty);
									}//if                            
									RadioButton rdo = (RadioButton)control;
									rdo.Content = rdo.Content + GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true);
									((RadioButton)control).IsChecked = true;

									//One-time save of all RadioButton Defaults
									if (!_configReaderDefaultControls.ContainsKey(key))
									{
										_configReaderDefaultControls.Add(key, new DefaultControls(control, 1));

									}//if
									else
									{
										_configReaderDefaultControls[key] = new DefaultControls(control, 1);
									}//else
									break;
								}//if
								else if (control is ComboBoxItem)
								{
									//Remove default marking from current default ComboBox
									if (_configXMLDefaultControls.ContainsKey(key))
									{
										((ComboBoxItem)_configXMLDefaultControls[key].Item).Content = ((ComboBoxItem)_configXMLDefaultControls[key].Item).Content.ToString().Replace(GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true), string.Empty);
									}//if
									ComboBoxItem cbx = (ComboBoxItem)control;
									cbx.Content = cbx.Content + GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true);
									((ComboBoxItem)control).IsSelected = true;

									//One-time save of all ComboBox Defaults
									if (!_configReaderDefaultControls.ContainsKey(key))
									{
										// ComboBox defaults are stored as 0;
										// ConfigUIUpdateOnOutputListChange reads 0 as "select this
										// item".
										_configReaderDefaultControls.Add(key, new DefaultControls(control, 0));
									}//if
									else
									{
										_configReaderDefaultControls[key] = new DefaultControls(control, 0);
									}//else
									break;
								}//else if
							}//if
						}//else
					}//inner foreach
				}//foreach
			}//try
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}//ConfigUpdateDefaultCtrls


		/// <summary>
		/// Method updates the current tracks, altough from a dictionary
		/// not the XML file        
		/// </summary>
		/// <param name="readerSettings">Dictionary.Key = index to respective character w/ in the query scanner response
		/// Dictionary.Value - The value associated w/ index character in query response</param>
		private void ConfigUpdateReaderCurrentCtrls(Dictionary<int, string> readerSettings)
		{
			try
			{
				// Cleared first so that controls that no longer match from an earlier read do not
				// stay recorded.
				_configReaderCurrentControls.Clear();
				foreach (var key in _configAllControls.Keys)
				{
					if (key.Equals("CommNoChange")) { continue; }//skip this radio button
					foreach (Control control in _configAllControls[key])
					{
						List<Setting> listSetting = (List<Setting>)control.DataContext;
						List<Setting> formattedSettings = ConfigFormatReaderSetting(control, listSetting, false, readerSettings, false);


						if (control is CheckBox)
						{
							bool roundedSwitchChk = IsConfigCheckBoxChecked(formattedSettings);
							//One-time save of all CheckBoxes Defaults
							if (!_configReaderCurrentControls.ContainsKey(key))
							{
								_configReaderCurrentControls.Add(key, new DefaultControls(control, (roundedSwitchChk == true ? 1 : 0)));

							}//if
							else
							{
								_configReaderCurrentControls[key] = new DefaultControls(control, (roundedSwitchChk == true ? 1 : 0));

							}//else    
							break;
						}
						else if (control is Slider)
						{   //121 Code - Should not need to check for preset tracks anymore, since those controls do not
							//have their DataContext set to List<Settings>, rather a simple "OptionID" string                            
							int iAddr = int.Parse(formattedSettings[0].AddrNValues[0].Address, NumberStyles.HexNumber);
							string strValue;//Hex or Dec represented by a string                            
							strValue = _regReaderCurrent.ContainsKey(iAddr) ? _regReaderCurrent[iAddr] : null; //Scanner query - All RSM
                            
							int iDefVal = 0;
							if (_configSliderDecNMultiplier[key].DecimalValue)
							{
								// Throws if the address is missing, because strValue is then null.
								// The decimal branch below leaves the value at 0 instead.
								iDefVal = int.Parse(strValue, NumberStyles.HexNumber);
							}
							else
							{
								int.TryParse(strValue, out iDefVal);
							}

							//One-time save of all Slider values
							if (!_configReaderCurrentControls.ContainsKey(key))
							{
								_configReaderCurrentControls.Add(key, new DefaultControls(control, iDefVal));

							}//if
							else
							{
								_configReaderCurrentControls[key] = new DefaultControls(control, iDefVal);
							}//else
						}
						else
						{
							if (!listSetting.Except(formattedSettings, new SettingComparer()).Any())
							{
								if (control is RadioButton)
								{
									//One-time save of all RadioButton Defaults
									if (!_configReaderCurrentControls.ContainsKey(key))
									{
										_configReaderCurrentControls.Add(key, new DefaultControls(control, 1));

									}//if
									else
									{
										_configReaderCurrentControls[key] = new DefaultControls(control, 1);
									}//else
									break;
								}//if
								else if (control is ComboBoxItem)
								{
									//One-time save of all ComboBox Defaults
									if (!_configReaderCurrentControls.ContainsKey(key))
									{
										// Here a ComboBox match is stored as 1, unlike the 0 used
										// for defaults.
										_configReaderCurrentControls.Add(key, new DefaultControls(control, 1));


									}//if
									else
									{
										_configReaderCurrentControls[key] = new DefaultControls(control, 1);
									}//else
									break;
								}//else if
							}//if
						}//else
					}//inner foreach
				}//foreach
			}//try
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}//ConfigUpdateReaderCurrentCtrls


		/// <summary>
		/// Method updates the UI w/ the values w/in the XML from client from
		/// "!! File" Config Query.
		/// </summary>        
		/// <param name="fromFile">True when the values come from a settings file</param>
		/// <param name="fileSettings">Settings read from the reader or the file</param>
		private void ConfigUpdateUI(bool fromFile, Dictionary<int, string> fileSettings)
		{
			try
			{
				foreach (var key in _configAllControls.Keys)
				{
					if (key.Equals("CommNoChange"))//skip this radio button
					{
						((RadioButton)_configAllControls[key].First()).IsChecked = true;
						continue;
					}
					// The exception mode is never set from reader or file values.
					if (key.Equals(ConfigExcepModes[0])) { continue; }//skip this radio button
					foreach (Control control in _configAllControls[key])
					{
						List<Setting> listSetting = (List<Setting>)control.DataContext;
						List<Setting> formattedSettings = ConfigFormatReaderSetting(control, listSetting, fromFile, fileSettings, false);
                            
						if (control is CheckBox)
						{
							bool roundedSwitchChk = IsConfigCheckBoxChecked(formattedSettings);
							((CheckBox)control).IsChecked = roundedSwitchChk;
							break;
						}
						else if (control is Slider)
						{   //121 Code - Should not need to check for preset tracks anymore, since those controls do not
							//have their DataContext set to List<Settings>, rather a simple "OptionID" string
							int iAddr = int.Parse(formattedSettings[0].AddrNValues[0].Address, NumberStyles.HexNumber);
							string strValue;

							if (!fromFile)
							{
								strValue = _regReaderCurrent.ContainsKey(iAddr) ? _regReaderCurrent[iAddr] : null; //Scanner query - All RSM
							}
							else
							{
								strValue = _fileSettings.ContainsKey(iAddr) ? _fileSettings[iAddr] : null; //File query - All RSM
							}

							if (strValue != null)
							{   //Not previously tested but Everest XML
								// A value containing "#" is read as decimal after the "#". Any
								// other value is read as hex. Both are then divided by the
								// multiplier using integer division, so for example hex "64" with
								// a multiplier of 10 gives 10.
								if (strValue.Contains("#"))
								{
									strValue = strValue.Substring(strValue.IndexOf('#') + 1);
									strValue = (int.Parse(strValue) / _configSliderDecNMultiplier[key].ValueMultiplier).ToString(); //(Everest conversion)
								}
								else
								{
									strValue = (int.Parse(strValue, NumberStyles.HexNumber) / _configSliderDecNMultiplier[key].ValueMultiplier).ToString();
								}
							}
                            
							// If no register value is found, the value is worked out from the
							// formatted settings instead.
							int iNumValue = strValue == null ? GetConfigItemTrackValue(formattedSettings, true, _configSliderDecNMultiplier[key].DecimalValue) : int.Parse(strValue);
							((Slider)control).Value = iNumValue;
						}
						else
						{
							if (!listSetting.Except(formattedSettings, new SettingComparer()).Any())
							{
								if (control is RadioButton)
								{
									((RadioButton)control).IsChecked = true;
									break;
								}
								else if (control is ComboBoxItem && ((ComboBox)control.Parent).IsEnabled) //Need to check the parent and not the existing ComboBox
								{
									((ComboBoxItem)control).IsSelected = true;
								}
							}
						}
					}
				}//foreach

				// A file whose setting count differs from the stored copy still loads, but the
				// user is warned.
				if (fromFile && (_copyOffileSettings.Count != fileSettings.Count))
				{
					MessageBox.Show(MainWindowRes.ConfigLoadCRBfileStngsMisMatch, ResourceLibrary.Brand.Properties.Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}//try
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}//ConfigUpdateUI


		private void LoadPrefixAndSuffix(List<string> Prefixes, List<string> Suffixes, bool PrefixDoSplit, bool SuffixDoSplit, bool settingsFromCRBfile)
		{
			try
			{
				// Both lists are cleared before loading, so the reader or file values replace what
				// was shown instead of being added to it.
				ConfigClearPSListBoxItems(ConfigPSState.Both);
				LoadPrefixFromList(Prefixes, PrefixDoSplit, SuffixDoSplit, settingsFromCRBfile);
				LoadSuffixFromList(Suffixes, PrefixDoSplit, SuffixDoSplit, settingsFromCRBfile);
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message + "LoadPrefixAndSuffix");
			}
		}



		internal  void LoadPrefixFromList(List<string> Prefixes, bool PrefixDoSplit, bool SuffixDoSplit, bool settingsFromCRBfile)
		{
			try
			{
				// An empty list falls back to the default prefix items collected from the
				// DefPrefix query.
				if (Prefixes.Count > 0)
				{
					addPSItem(Prefixes, PrefixDoSplit, true);
				}
				else
				{
					foreach (ConfigPSListItem list in configDefPSList.Where(i => i.IsPrefix == true).ToList())
					{
						ConfigAddPSToOutputLstBox(list, true);
					}
				}
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message + "LoadPrefixFromList");
			}
		}

		internal  void LoadSuffixFromList(List<string> Suffixes, bool PrefixDoSplit, bool SuffixDoSplit, bool settingsFromCRBfile)
		{
			try
			{
				// An empty list falls back to the default suffix items.
				if (Suffixes.Count > 0)
				{
					addPSItem(Suffixes, SuffixDoSplit, false);
				}
				else
				{
					foreach (ConfigPSListItem list in configDefPSList.Where(i => i.IsPrefix == false).ToList())
					{
						ConfigAddPSToOutputLstBox(list, false);
					}


				}
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message + "LoadSuffixFromList");
			}
		}
	}
}
