/*
 * Collects static helpers for the 82x scanner family: model-name checks that decide which features
 * a device gets (locking, filesystem, simple parsing, dual optics), building of signed lock/unlock
 * commands from a PIN, and packing of symbology selections into two 32-bit masks with their
 * escaped-hex and display-text forms. The CodeDevice overloads forward ModelName to the string
 * overloads. The three text converters share the KBStrFormatStart/KBStrFormatEnd markers, so a
 * keyboard-format block is either passed through or decoded as one unit. ValidateLength backs the
 * WPF typing and paste handlers, which reject input by setting Handled or by cancelling the paste.
 */
using AnalyticsHelper;
using LocalResources = ResourceLibrary.LocalResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bravilio.Mvvm.VMDomain;

namespace Bravilio.Mvvm.Domain
{
    public static class DP82xUtility
    {
        /// <summary>
        /// Exclusive upper bound used by ValidateLength for every box except txtNumofBeeps, so
        /// accepted values run from 0 or 1 up to 254.
        /// </summary>
        private static int MaxBarcodeLen = 255;

        /// <summary>
        /// Because of the doubled backslashes these markers hold literal backslash-x text, not
        /// control characters; the converters below treat a span from this start marker through the
        /// first end marker as one keyboard-format block.
        /// </summary>
        public static string KBStrFormatStart = "\\x01Y\\x1ean/";
        public static string KBStrFormatEnd = "\\x04";

        public const string DefaultSampleBarcodeStr = "CortexTools3";

        public const string LockCmd82X = "CFLKXLK";
        public const string UnLockCmd82X = "CFLKXUK";

        public const string CheckForLockCmd82X = "CFLKXLK";

        /// <summary>
        /// The minimum battery voltage required before the decoder's firmware
        /// can be updated.
        /// </summary>
        public const int MinBatteryVoltageForFwUpdate = 3300; // in millivolts

        /// <summary>
        /// Check if current device is undergoing a lock/unlock command, which requires certain critical
        /// popups to be suppressed.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="cmdInput"></param>
        /// <returns></returns>
        public static bool LockingUnlockingCommandSentByCommand(CodeDevice device, string cmdInput)
        {
            if (String.IsNullOrEmpty(cmdInput))
            {
                return false;
            }
            // Trimming first keeps surrounding whitespace from hiding the prefix or inflating the
            // length check below.
            cmdInput = cmdInput.Trim();
            // A bare prefix such as "CFLKXLK" on its own does not count; the input must contain
            // the prefix and be longer than it, that is, carry a payload like the one
            // EncryptSignLockCmd appends.
            var isLock = cmdInput.Contains(LockCmd82X) && cmdInput.Length > LockCmd82X.Length;
            var isUnlock = cmdInput.Contains(UnLockCmd82X) && cmdInput.Length > UnLockCmd82X.Length;
            var isCommandToLockDevice = isLock || isUnlock;
            return isCommandToLockDevice;
        }

        /// <summary>
        /// Generates encrypted sign lock/unlock command.
        /// SetLockPrg = CFLKXLK + UnlockPrg1 + SHA1(CFLKXLL + UnlockPrg) + UnLockPrg2
        /// </summary>
        /// <param name="pin">4 Alphanumeric ASCII characters</param>
        /// <returns></returns>
        public static string EncryptSignLockCmd(string pin, bool isLock)
        {
            string command = (isLock ? LockCmd82X : UnLockCmd82X);
            // Seed of an XOR chain: each PIN byte is XORed with the previous output byte, starting
            // from 68, and overwritten with the result.
            byte initial = 68;

            var plainText = Encoding.ASCII.GetBytes(pin);
            // Worked example for PIN "1234" (49,50,51,52): 68^49=117 'u', 117^50=71 'G', 71^51=116
            // 't', 116^52=64 '@', giving "uGt@".
            for (int i = 0; i < plainText.Length; i++)
            {
                initial = (byte)(initial ^ plainText[i]);
                plainText[i] = initial;
            }

            // For ASCII PIN bytes every chained value stays below 128, so this decodes back to the
            // same number of characters.
            var lockStr = Encoding.ASCII.GetString(plainText);

            // The signature is SHA-1 over the command prefix followed by the chained text, written
            // out below as 40 lowercase hex digits.
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(String.Concat(command, lockStr)));
            var sb = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }

            // The hex signature is wrapped between the two halves of the chained text; with an odd
            // length the first half is the shorter one, e.g. 5 characters split as 2 and 3.
            var part1 = lockStr.Substring(0, lockStr.Length / 2);
            var part2 = lockStr.Substring(lockStr.Length / 2, lockStr.Length - lockStr.Length / 2);
            // Result is prefix, first half, 40 hex digits, second half, e.g. "CFLKXLK" + "uG" +
            // hash + "t@" for a lock with PIN "1234".
            string result = string.Format("{0}{1}{2}{3}", command, part1, sb, part2);
            return result;
        }

        /// <summary>
        /// Determines if the unit is a 82X decoder
        /// </summary>
        /// <param name="device"></param>
        /// <returns>true if 82X; false otherwise</returns>
        public static bool Is82XDecoder(CodeDevice device)
        {
            if(device == null)
            {
                return false;
            }
            return Is82XDecoder(device.ModelName);
        }

        /// <summary>
        /// Determines if the unit is a 82X decoder
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns>true if 82X; false otherwise</returns>
        public static bool Is82XDecoder(string modelName)
        {
            if (String.IsNullOrEmpty(modelName))
            {
                return false;
            }
            // Exact, case-sensitive match against a fixed list of twelve models;
            // AllowedSimpleParsing checks the same list.
            if (modelName == "CR950" || modelName == "CR1100" || modelName == "CR1500" || modelName == "CR1500DPM" ||
                modelName == "CR2700" || modelName == "CR5200" || modelName == "CR8200" || modelName == "V4500" ||
                modelName == "V2200" || modelName == "V2400" || modelName == "V3200" || modelName == "V3400")
            {
                return true;
            }
            return false;
        }
        

        /// <summary>
        /// Determines if the unit supports the filesystem
        /// </summary>
        /// <param name="device"></param>
        /// <returns>true</returns>
        public static bool HasFileSystem(CodeDevice device)
        {
            if (device == null)
            {
                return false;
            }
            return HasFileSystem(device.ModelName);
        }

        /// <summary>
        /// Determines if the unit supports the filesystem
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns>true</returns>
        public static bool HasFileSystem(string modelName)
        {
            if (String.IsNullOrEmpty(modelName))
            {
                return false;
            }
            // StartsWith lets variants such as "CR2700 FIPS" count as having a filesystem, while
            // all other names must match exactly.
            if (modelName == "CR1100" || modelName == "CR1500" || modelName == "CR1500DPM" || modelName.StartsWith("CR2700") || 
                modelName == "CR5200" || modelName == "Bootloader" || modelName == "CR8070" || modelName == "CR8071" || modelName == "CR8072" || modelName == "CR8073" || modelName == "CR8270" || modelName == "CR8271" || modelName == "CR8272" || modelName == "CR8273" || modelName == "V4500" ||
                modelName == "V2200" || modelName == "V2400" || modelName == "V3200" || modelName == "V3400")
            {
                // Besides answering, the method asks the main menu view model to re-check its
                // context view for some models, so calling it has a side effect; only the exact
                // name "CR2700" triggers it here, not prefixed variants.
                if (modelName == "CR2700")
                {
                    ViewModelDomainLocator.MainMenuViewModel.CheckContextViewAvailability(modelName);
                }
                return true;
            }
            // These models return false, as does any name on neither list; only the five names
            // checked next also trigger the context-view check.
            if (modelName == "CR950" || modelName == "CR8200" || modelName == "A271" || modelName == "BTDG27" || modelName == "A271 FIPS" ||
                modelName == "V1300" || modelName == "V1400" || modelName == "A211")
            {
                if (modelName == "BTDG27" || modelName == "A271" || modelName == "V1300" || modelName == "V1400" || modelName == "A211")
                {
                    ViewModelDomainLocator.MainMenuViewModel.CheckContextViewAvailability(modelName);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Determines if the unit is capable of simple parsing. CR_8270 will decode IIN for US und Canada uses per default, so it must 
        /// be possible to deactivate this to allow simple parsing
        /// </summary>
        /// <param name="device"></param>
        /// <returns>true if simple parsing is possible; false otherwise</returns>
        public static bool AllowedSimpleParsing(CodeDevice device)
        {
            if(device == null)
            {
                return false;
            }
            return AllowedSimpleParsing(device.ModelName);
        }
        /// <summary>
        /// Determines if the unit is capable of simple parsing. CR_8270 will decode IIN for US und Canada uses per default, so it must 
        /// be possible to deactivate this to allow simple parsing
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns>true if simple parsing is possible; false otherwise</returns>
        public static bool AllowedSimpleParsing(string modelName)
        {
            if (String.IsNullOrEmpty(modelName))
            {
                return false;
            }
            if (modelName == "CR950" || modelName == "CR1100" || modelName == "CR1500" || modelName == "CR1500DPM" ||
                modelName == "CR2700" || modelName == "CR5200" || modelName == "CR8200" || modelName == "V4500" ||
                modelName == "V2200" || modelName == "V2400" || modelName == "V3200" || modelName == "V3400")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the unit is dual optic
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns>true if dual optic; false otherwise</returns>
        public static bool HasDualOptics(string modelName)
        {
            if (String.IsNullOrEmpty(modelName))
            {
                return false;
            }
            // Known dual-optic models return true and the three models below return false; any
            // other non-empty name falls through to true.
            if (modelName == "CR1500" || modelName == "CR1100" || modelName == "CR1500DPM" || modelName == "CR2700" ||
                modelName == "V4500" || modelName == "V2200" || modelName == "V2400" || modelName == "V3200" || modelName == "V3400")
            {
                return true;
            }
            if (modelName == "CR950" || modelName == "CR5200" || modelName == "CR8200")
            {
                return false;
            }

            // assume dual optic
            return true;
        }

        /// <summary>
        /// Determines if model has a scan head ( 82x decoder ) which is in common among many of the TriggerLocking FW projects
        /// </summary>
        /// <param name="CodeDevice"></param>
        /// <returns>true if yes; false otherwise</returns>
        public static bool CanBeLocked(CodeDevice CodeDevice)
        {
            return CanBeLocked(CodeDevice.ModelName);
        }

        /// <summary>
        /// Determines if model has a scan head ( 82x decoder ) which is in common among many of the TriggerLocking FW projects
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns>true if yes; false otherwise</returns>
        public static bool CanBeLocked(string deviceName)
        {
            if (deviceName == null)
            {
                return false;
            }
            // Unlike the other lists, this one accepts "CR2700 FIPS" by exact match and any name
            // beginning with "CR807", e.g. "CR8070" to "CR8073", but not the CR827x names.
            var retVal = deviceName == "CR1100" ||
                deviceName == "CR1500" ||
                deviceName == "CR1500DPM" ||
                deviceName == "CR2700" ||
                deviceName == "CR2700 FIPS" ||
                deviceName == "CR8200" ||
                deviceName == "CR950" ||
                deviceName == "CR5200" ||
                deviceName.StartsWith("CR807") ||
                deviceName == "V4500" || deviceName == "V2200" || deviceName == "V2400" || deviceName == "V3200" || deviceName == "V3400";
            return retVal;
        }

        /// <summary>
        /// Folds the selected standard (non-extended) symbologies into one 32-bit mask. In the
        /// equal case each bit is ORed into 0, so the mask holds exactly the chosen bits; in the
        /// not-equal case each bit is XORed out of 0xFFFFFFFF, leaving every bit set except the
        /// chosen ones. The "All" entry and entries without a Symbology value are skipped.
        /// </summary>
        public static uint SymbologyValueFromDp82XSymbologies(Dictionary<string, DP8200SymbologyProp> symbologyProps, Boolean isNotEqual)
        {
            // E.g. choosing the bits 0x1 and 0x4 gives 0x00000005 when equal and 0xFFFFFFFA when
            // not equal.
            uint SymbologyValue = isNotEqual == true ? 0xFFFFFFFF : 0x00000000;
            var symValues = new List<DP8200SymbologyProp>();
            symValues.AddRange(symbologyProps.Values);
            foreach (var symProp in symValues.Where(x => x.IsExtendedSymbology == false))
            {
                if (symProp.SymbologyName == "All")
                    continue;
                if (symProp.Symbology != null)
                    SymbologyValue = isNotEqual == true ? (SymbologyValue ^ GetSymbologyByStr(symProp.Symbology.ToString())) : 
                        (SymbologyValue | GetSymbologyByStr(symProp.Symbology.ToString()));
            }
            return SymbologyValue;
        }

        /// <summary>
        /// Same fold as the method above, but over the extended entries, using SymbologyEx and the
        /// SYMBOLOGYEX enum; together the two masks describe one symbology condition.
        /// </summary>
        public static uint SymbologyExValueFromDp82XSymbologies(Dictionary<string, DP8200SymbologyProp> symbologyProps, Boolean isNotEqual)
        {
            uint SymbologyExValue = isNotEqual == true ? 0xFFFFFFFF : 0x00000000;
            var symValues = new List<DP8200SymbologyProp>();
            symValues.AddRange(symbologyProps.Values);
            foreach (var symProp in symValues.Where(x => x.IsExtendedSymbology == true))
            {
                if (symProp.SymbologyName == "All")
                    continue;
                if (symProp.SymbologyEx != null)
                    SymbologyExValue = isNotEqual == true ? (SymbologyExValue ^ GetSymbologyExByStr(symProp.SymbologyEx.ToString())) :
                        (SymbologyExValue | GetSymbologyExByStr(symProp.SymbologyEx.ToString()));
            }
            return SymbologyExValue;
        }

        /// <summary>
        /// Each mask becomes five backslash-x tokens, so the result has ten tokens, the standard
        /// mask first.
        /// </summary>
        public static string CreateSymbologiesStrFromValues(uint symbologiesValue, uint symbologiesExValue)
        {
            String str1 = DP82xUtility.ConvertSymbUInt32ToHexPlus1(symbologiesValue);

            String str2 = DP82xUtility.ConvertSymbUInt32ToHexPlus1(symbologiesExValue);

            return (str1 + str2);
        }

        /// <summary>
        /// Builds the display text of a symbology condition: the localized dialog title in angle
        /// brackets, the equal or not-equal wording, then None, All or the selected names.
        /// </summary>
        public static string SymbologiesConditionNameByDictionary(Dictionary<string, DP8200SymbologyProp> symbologyProps, bool isNotEqual,bool isAllSymbologies)
        {
            StringBuilder conditionName = new StringBuilder();

            string addStr = isNotEqual ? LocalResources.DPBarcodeLenDialogRes.SymCmpNotEqualTo : LocalResources.DPBarcodeLenDialogRes.SymCmpEqualTo;

            // An empty selection reads as the None choice.
            if (symbologyProps.Count == 0)
            {
                conditionName.Append(string.Format("<{0}> {1}{2}", LocalResources.DPSymbologiesDialogRes.WndTtlDPSymbologies, 
                  addStr, LocalResources.DPSymbologiesDialogRes.EqualChoiceNone));
            }
            else if (symbologyProps.Count >= DPConstants8200.dicDP82xSymbologies.Count || isAllSymbologies)
            {
                // A selection at least as large as the whole catalogue, or the caller's
                // isAllSymbologies flag, collapses to the All choice instead of listing every
                // name.
                conditionName.Append(string.Format("<{0}> {1}{2}", LocalResources.DPSymbologiesDialogRes.WndTtlDPSymbologies, 
                   addStr, LocalResources.DPSymbologiesDialogRes.EqualChoiceAll));
            }
            else
            {
                // Otherwise the first key follows the title and operator, and each further key is
                // added after the localized OR word, in the dictionary's enumeration order.
                foreach (var prop in symbologyProps)
                {
                    if (conditionName.Length == 0)
                    {
                        conditionName.Append(string.Format("<{0}> {1}{2}", LocalResources.DPSymbologiesDialogRes.WndTtlDPSymbologies,
                         addStr, prop.Key));
                    }
                    else
                        conditionName.Append(" " + LocalResources.DPSymbologiesDialogRes.OperationOR + " " + prop.Key);
                }
            }
            
            return conditionName.ToString();
        }

        /// <summary>
        /// Reverses the mask-building methods: walks the catalogue and keeps each symbology whose
        /// bit is set when isNotEqual is false, or clear when it is true, which matches how the
        /// not-equal masks clear the chosen bits. A SortedDictionary keyed by name puts the names
        /// in sorted order before SymbologiesConditionNameByDictionary formats them.
        /// </summary>
        public static string SymbologiesConditionNameBySymbologyValues(uint symbologyValue, uint symbologyExValue, bool isNotEqual,bool isAllSymbologies)
        {
            //Sort the keys in dictionary so the sting is always deterministic
            var tmpProps = new SortedDictionary<string, DP8200SymbologyProp>();
            //Sort the dictionary by symbologies
            foreach (var p in DPConstants8200.dicDP82xSymbologies.Values.Where(x => x.IsExtendedSymbology == false))
            {
                if (p.SymbologyName == "All")
                    continue;

                // Entries without a numeric value cannot be tested against the mask and are left
                // out.
                if (p.Symbology.HasValue)
                {
                    // Example: with equal and mask 0x5, the entries for bits 0x1 and 0x4 are kept
                    // and 0x2 is skipped; with not-equal and mask 0xFFFFFFFA the same two entries
                    // are kept.
                    if (isNotEqual == false && (symbologyValue & (uint)p.Symbology) == 0)
                    {
                        continue;
                    }
                    else if (isNotEqual == true && (symbologyValue & (uint)p.Symbology) != 0)
                    {
                        continue;
                    }
                    tmpProps.Add(p.SymbologyName, p);
                }
            }
            //Sort the dictionary by extended symbologies
            foreach (var p in DPConstants8200.dicDP82xSymbologies.Values.Where(x => x.IsExtendedSymbology == true))
            {
                if (p.SymbologyName == "All")
                    continue;

                if (p.SymbologyEx.HasValue)
                {
                    if (isNotEqual == false && (symbologyExValue & (uint)p.SymbologyEx) == 0)
                    {
                        continue;
                    }
                    else if (isNotEqual == true && (symbologyExValue & (uint)p.SymbologyEx) != 0)
                    {
                        continue;
                    }
                    tmpProps.Add(p.SymbologyName, p);
                }
            }

            // Copies the sorted entries into the Dictionary type that the formatter takes.
            Dictionary<string, DP8200SymbologyProp> sortedProps = new Dictionary<string, DP8200SymbologyProp>(tmpProps.Count);
            foreach (var res in tmpProps)
            {
                sortedProps.Add(res.Key, res.Value);
            }
            return SymbologiesConditionNameByDictionary(sortedProps, isNotEqual, isAllSymbologies);
        }

        /// <summary>
        /// Converts the UInt32 symbologies value to Hex + 1 ( \\x31 Ascii encoding )
        /// </summary>
        /// <returns>string encoded uint</returns>
        public static string ConvertSymbUInt32ToHexPlus1(uint symbologies)
        {
            // D10 pads to ten decimal digits, enough for any uint (at most 4294967295), so the
            // loop always sees five two-digit pairs.
            string symbologiesStr = symbologies.ToString("D10"); // convert uint to string that get filled up with zeros at the beginning.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < symbologiesStr.Length; i = i + 2)
            {
                // Each pair 00-99 becomes 1-100, written as a literal backslash-x and two
                // uppercase hex digits, e.g. 5 gives "0000000005", then 1,1,1,1,6, then
                // \x01\x01\x01\x01\x06; a pair of 99 becomes \x64.
                uint uVal = Convert.ToUInt32(symbologiesStr.Substring(i, 2)) + 1;
                sb.AppendFormat("\\x{0:X2}", uVal);

            }
            return sb.ToString();
        }

        private static uint GetSymbologyByStr(String symbStr)
        {
            SYMBOLOGY sym;
            // The enum name is parsed case-insensitively; an unknown name yields 0, which leaves
            // both the OR fold and the XOR fold unchanged.
            if (Enum.TryParse<SYMBOLOGY>(symbStr, true, out sym))
            {
                return (uint)sym;
            }
            return 0;
        }

        private static uint GetSymbologyExByStr(String symbExStr)
        {
            SYMBOLOGYEX symEx;
            if (Enum.TryParse<SYMBOLOGYEX>(symbExStr, true, out symEx))
            {
                return (uint)symEx;
            }
            return 0;
        }

        public static void ValidateBarcodeLen(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // ValidateLength returns true to reject, so setting Handled keeps the typed text
                // out of the box.
                e.Handled = ValidateLength(sender, e.Text);
            }
            catch (Exception ex)
            {
                // Any exception, for instance Int32.Parse failing on the box text, is shown in a
                // message box and leaves Handled as it was.
                MessageBox.Show(ex.Message + " ValidateBarcodeLen");
            }
        }

        public static void ValidateBarcodeLenPasteEvent(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                if (e.DataObject.GetDataPresent(typeof(String)))
                {
                    String text = (String)e.DataObject.GetData(typeof(String));
                    // A valid paste returns early and goes ahead; a non-string payload, a rejected
                    // value or an exception all fall through to CancelCommand.
                    if (ValidateLength(sender, text) == false)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " ValidateBarcodeLenPasteEvent");
            }
            e.CancelCommand();
        }

        /// <summary>
        /// Method to check for any special charater and replace them with KB format
        /// </summary>
        /// <param name="input"></param>
        /// <returns>returns the replaced string</returns>
        public static string CheckForSpecialChars(string input)
        {
            // Escapes text for the device: letters, digits and spaces pass through, a single
            // quote, backslash or double quote gets a backslash in front (a"b becomes a\"b), and
            // other symbols are copied unchanged. A null input throws inside the try, shows a
            // message box and returns the empty string.
            string convertedString = string.Empty;
            try
            {
                for (int i = 0; i < input.Length; i++)
                {
                    if (char.IsLetterOrDigit(input[i]) || input[i] == ' ')
                    {
                      convertedString = string.Concat(convertedString, input[i]);
                      continue;
                    }
					
					// A non-alphanumeric character followed by 'x', such as the backslash of \x,
					// marks data that is already escaped and must not be escaped again.
					if ((i + 1) < input.Length && input[i + 1] == 'x') // check for KB format data inside the input string itself
					{
						// If both markers occur anywhere in the remainder, everything up to and
						// including the first end marker is copied whole, and the index jumps past
						// it, with the loop's ++ supplying the last step.
						if (input.Substring(i).Contains(DP82xUtility.KBStrFormatStart) &&
							 input.Substring(i).Contains(DP82xUtility.KBStrFormatEnd))
						{
							string remString = input.Substring(i);
							int KBStrEndIndex = remString.IndexOf(DP82xUtility.KBStrFormatEnd, 0) + DP82xUtility.KBStrFormatEnd.Length;
							convertedString += remString.Substring(0, KBStrEndIndex);
							i += KBStrEndIndex - 1;
							continue;
						}
						// Otherwise only these two characters are copied as they are, and the
						// index skips the x.
						convertedString += input.Substring(i, 2);
						i++;
					}
					else if (input[i] == '\'' || input[i] == '\\' || input[i] == '\"')
					{
						convertedString = string.Concat(convertedString, '\\', input[i]);
					}
					else
					{
						convertedString = string.Concat(convertedString, input[i]);
					}
				}
            }
            catch(Exception ex)
            {
                 MessageBox.Show(ex.Message + " CheckForSpecialChars");
            }
            return convertedString;
        }

        public static string CheckNRemoveEscapeChar(string input)
        {
            // Reverses CheckForSpecialChars and decodes percent codes: keyboard blocks are copied
            // whole, "%" plus a two-character value found in DPConstants.DicDPSpecialChars becomes
            // what DLUtility.GetKey returns for it, a doubled backslash becomes one, and a single
            // backslash is dropped so that the character after it stays plain, e.g. \" becomes ".
            string convertedString = string.Empty;
            // Set after an unpaired backslash; a second backslash then emits one literal
            // backslash, and any other character clears the flag.
            bool isBackSlash = false;
            try
            {
                for (int i = 0; i < input.Length; i++)
                {
                    // When the remainder lacks the markers, nothing is appended for this
                    // backslash, and the x and the characters after it are copied by later
                    // iterations.
                    if (input[i] == '\\' && ((i + 1) < input.Length) && input[i + 1] == 'x') // check for KB format data inside the input string itself
                    {
                        if (input.Substring(i).Contains(DP82xUtility.KBStrFormatStart) &&
                             input.Substring(i).Contains(DP82xUtility.KBStrFormatEnd))
                        {
                            string remString = input.Substring(i);
                            int KBStrEndIndex = remString.IndexOf(DP82xUtility.KBStrFormatEnd, 0) + DP82xUtility.KBStrFormatEnd.Length;
                            convertedString += remString.Substring(0, KBStrEndIndex);
                            i += KBStrEndIndex - 1;
                        }
                        if (isBackSlash == true)
                            isBackSlash = false;
                    }
                    else if (input[i] == '%' && (i + 2) < input.Length && DPConstants.DicDPSpecialChars.ContainsValue(input.Substring(i + 1, 2)))
                    {
                        // The (i + 2) < Length check guarantees two characters after the %; the
                        // index then skips both.
                        convertedString += DLUtility.GetKey(DPConstants.DicDPSpecialChars, input.Substring(i + 1, 2));
                        i = i + 2;
                    }
                    else if (input[i] == '\\')
                    {
                        if (isBackSlash == true)
                        {
                            convertedString = string.Concat(convertedString, input[i]);
                            isBackSlash = false;
                        }
                        else
                            isBackSlash = true;
                    }
                    else
                    {
                        convertedString = string.Concat(convertedString, input[i]);
                        if (isBackSlash == true)
                            isBackSlash = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " CheckNRemoveEscapeChar");
            }
            return convertedString;
        }

        public static string CheckNReplaceSpecialChar(string input, ref DPInsertCharCommMode commMode)
        {
            // Replaces device special-character codes with their mapped characters and reports in
            // commMode which notation was found: a keyboard block sets Keyboard, and a
            // four-character backslash-x code sets HIDNativeVCOM. commMode keeps the mode of the
            // last replacement and is left unchanged when nothing matches; all unmatched text is
            // copied as is.
            string convertedString = string.Empty;
            try
            {
                for (int i = 0; i < input.Length; i++)
                {
                    string keyCode;

                    if (input[i] == '\\' && ((i + 1) < input.Length) && input[i + 1] == 'x') // check for KB format data inside the input string itself
                    {
                        if (input.Substring(i).Contains(DP82xUtility.KBStrFormatStart) &&
                           input.Substring(i).Contains(DP82xUtility.KBStrFormatEnd))
                        {
                            string remString = input.Substring(i);
                            int KBStrEndIndex = remString.IndexOf(DP82xUtility.KBStrFormatEnd, 0) + DP82xUtility.KBStrFormatEnd.Length;
                            // The key code is the text of the remainder from the start marker's
                            // length up to the first end marker.
                            keyCode = remString.Substring(
                                    DP82xUtility.KBStrFormatStart.Length,
                                    remString.IndexOf(DP82xUtility.KBStrFormatEnd, 0) - DP82xUtility.KBStrFormatStart.Length);
                            if (DPConstants.DicDPSpecialChars.ContainsValue(keyCode))
                            {
                                convertedString += DLUtility.GetKey(DPConstants.DicDPSpecialChars, keyCode);
                                // Skips the whole block including its end marker; the loop's ++
                                // supplies the last step.
                                i += KBStrEndIndex - 1;
                                commMode = DPInsertCharCommMode.Keyboard;
                                continue;
                            }
                        }
                        // The (i + 3) < Length check ensures both code characters after \x exist;
                        // on a match, i += 3 plus the loop's ++ moves past all four characters.
                        if ((i + 3) < input.Length)
                        {
                            keyCode = input.Substring(i + 2, 2);
                            if (DPConstants.DicDPSpecialChars.ContainsValue(keyCode))
                            {
                                convertedString += DLUtility.GetKey(DPConstants.DicDPSpecialChars, keyCode);
                                i += 3;
                                commMode = DPInsertCharCommMode.HIDNativeVCOM;
                                continue;
                            }
                        }
                    }

                    // Reached for ordinary characters and for any \x that matched no code, so
                    // unknown codes survive unchanged.
                    convertedString = string.Concat(convertedString, input[i]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " CheckNReplaceSpecialChar");
            }
            return convertedString;
        }

        public static bool IsDigitsOnly(string str)
        {
            // Only ASCII '0' to '9' count, and an empty string returns true.
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        public static bool ValidateLength(object sender, string text)
        {
            // Returns false to accept and true to reject, matching the Handled flag the callers
            // set; non-digit text is rejected at once, and sender must be a TextBox.
            if (IsDigitsOnly(text) == true)
            {
                // The start position and the beep count must be at least 1; the beep count must
                // stay below 11, so it runs from 1 to 10, while other boxes take 0 to 254.
                int minVal = (((TextBox)sender).Name == "txtStartPos" || ((TextBox)sender).Name == "txtNumofBeeps") ? 1 : 0;
                int maxVal = (((TextBox)sender).Name == "txtNumofBeeps") ? 11 : MaxBarcodeLen;

                bool selTtxt = false;

                int finalVal;

                // With a selection, the candidate is the box text with the selected text replaced
                // by the new text; otherwise the new text is inserted at the caret, e.g. typing 5
                // after 12 gives 125, which is accepted, while 256 would be rejected.
                if (((TextBox)sender).SelectedText.Length > 0 && Int32.Parse(((TextBox)sender).SelectedText) < maxVal)
                {
                    String newtmp = ((TextBox)sender).Text;
                    finalVal = Int32.Parse(newtmp.Replace(newtmp.Substring(((TextBox)sender).SelectionStart, ((TextBox)sender).SelectionLength), text));
                    selTtxt = true;
                }
                else
                {
                    finalVal = Int32.Parse(((TextBox)sender).Text.Insert(((TextBox)sender).CaretIndex, text));
                }

                if (finalVal >= minVal && finalVal < maxVal)
                {
                    // When a replacement is accepted, the method writes the new text into the
                    // selection itself.
                    if (selTtxt)
                        ((TextBox)sender).SelectedText = text;
                    return false;
                }
            }
            return true;
        }

    }
}
