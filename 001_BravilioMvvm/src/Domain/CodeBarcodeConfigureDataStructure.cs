/*
 * Defines serializable option records for barcode data processing (regex, send part of a barcode,
 * delete its end, beep alert and substitute text), plus a token list for DP82x input and output
 * strings. Each option record fixes its display name from the localized resources in its
 * constructor. DP82xInOutString splits a string into tokens, so one special code or format code
 * counts as one position. Its Substring and Replace then work by token index, not by character
 * index. Both keep the token list as their shared state.
 */
using ResourceLibrary.LocalResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class RegExpression
    {
        #region regex expression
        #region data members
        public string RegExpValue;
        #endregion
        #region function members
        public RegExpression(string regExpValue)
        {
            RegExpValue = regExpValue;
        }
        #endregion
        #endregion
    }
    [Serializable]
    public class SendPartialBarcode : NotifyPropertyChanged
    {
        #region DP Send Partial of Barcode
        #region data members
        public string SendPartialBarcodeStartValue;
        public string SendPartialBarcodeEndValue;
        public string SendPartialBarcodeDisplayName;
        #endregion
        #region function members
        /// <summary>
        /// An empty or null end value becomes "End"; the start value is stored as given.
        /// </summary>
        public SendPartialBarcode(string sendPartialBarcodeStartValue, string sendPartialBarcodeEndValue)
        {
            SendPartialBarcodeStartValue = sendPartialBarcodeStartValue;
            if (String.IsNullOrEmpty(sendPartialBarcodeEndValue))
            {
                sendPartialBarcodeEndValue = "End";
            }
            SendPartialBarcodeEndValue = sendPartialBarcodeEndValue;
            // The display name is built once here from the resource strings. Changing a field
            // later does not update it.
            SendPartialBarcodeDisplayName = $"{MainWindowRes.DPSendPartialPos}{SendPartialBarcodeStartValue}{MainWindowRes.DPToPosition}{SendPartialBarcodeEndValue}";
        }
        #endregion
        #endregion
    }

    [Serializable]
    public class DeleteEndOfBarcode
    {
        #region DP Delete End of Barcode
        #region data members
        public int NumOfCharToDel;
        public string DeleteEndOfBarcodeDisplayName;
        #endregion
        #region function members
        public DeleteEndOfBarcode(int numOfCharToDel)
        {
            NumOfCharToDel = numOfCharToDel;
            // For 3 the text is DPDelEnd, then " 3 ", then DPCharacters.
            DeleteEndOfBarcodeDisplayName = $"{MainWindowRes.DPDelEnd} {NumOfCharToDel.ToString()} {MainWindowRes.DPCharacters}";
        }
        #endregion
        #endregion
    }
    [Serializable]
    public class AlertUserBarcode
    {
        #region DP Alert User Beep Count
        #region datamembers
        public int BeepValue;
        public string AlertUserDisplayName;
        #endregion
        #region function members
        public AlertUserBarcode(int beepValue)
        {
            BeepValue = beepValue;
            // The display text starts with a space, then DPAlertUser, a space and the beep count.
            AlertUserDisplayName = " " + MainWindowRes.DPAlertUser + " " + BeepValue.ToString();
        }
        #endregion
        #endregion
    }
    [Serializable]
    public class SubstituteDataInBarcode
    {
        #region datamembers
        public string StringToReplace;
        public string ReplacementString;
        public string SubstituteDataDisplayName;
        #endregion
        #region functionmembers
        public SubstituteDataInBarcode(string stringToReplace, string replacementString)
        {
            StringToReplace = stringToReplace;
            ReplacementString = replacementString;
            // As with the other option records, this text is not rebuilt if the fields change
            // later.
            SubstituteDataDisplayName = $"{MainWindowRes.DPSubstitute} {StringToReplace} {MainWindowRes.DPWith} {ReplacementString}";
        }
        #endregion
    }
    public class DP82xInOutString
    {
        #region datamembers	
        /// <summary>
        /// Holds one entry per token: a single character, a '%' with its two-character code, or a
        /// whole keyboard wedge format code. The token methods below read or rebuild this list.
        /// </summary>
        public List<string> inOutStringList = new List<string>();
        #endregion
        #region functionmembers

        public DP82xInOutString(string input)
        {
            try
            {
                int i = 0, j = 1;
                for (; i < input.Length; i++)
                {
                    string charStr = input[i].ToString();
                    bool substrAdded = false;
                    int substrLength = 0;
                    // Series of '%' codes
                    if (charStr.CompareTo("%") == 0)
                    {
                        // The code is taken only when two characters follow the '%' and they match
                        // a value in DicDPSpecialChars. Otherwise the '%' stays a single-character
                        // token.
                        if (i + 2 < input.Length)
                        {
                            string tempStr = input[i + 1].ToString() + input[i + 2].ToString();
                            if (DPConstants8200.DicDPSpecialChars.ContainsValue(tempStr))
                            {
                                charStr += tempStr;
                                substrAdded = true;
                                substrLength = 2;
                            }
                        }
                    }
                    // KBWedge output format string codes
                    else if ((input[i] == '\\') &&
                        (i + 1 < input.Length) && (input[i + 1] == 'x') &&
                        input.Substring(i).Contains(DP82xUtility.KBStrFormatStart) && input.Substring(i).Contains(DP82xUtility.KBStrFormatEnd))
                    {
                        // Both indexes are relative to position i. endIndex points just past the
                        // end marker.
                        int fmtStgIndex = input.Substring(i).IndexOf(DP82xUtility.KBStrFormatStart);
                        int endIndex = input.Substring(i).IndexOf(DP82xUtility.KBStrFormatEnd) + DP82xUtility.KBStrFormatEnd.Length;
                        int stgLen = endIndex - fmtStgIndex;
                        charStr = input.Substring(i + fmtStgIndex, stgLen);
                        substrAdded = true;
                        // i moves by endIndex - 1, and the loop's own increment then leaves i just
                        // after the end marker.
                        substrLength = endIndex - 1;
                    }

                    ++j;
                    if (substrAdded)
                    {
                        i += substrLength;
                    }
                    // Every pass adds exactly one token, whatever its length.
                    inOutStringList.Add(charStr);
                }
            }
            catch (Exception exception)
            {
                // If an exception occurs, the message box is shown and the list keeps the tokens
                // parsed before the failure.
                System.Windows.MessageBox.Show(exception.Message + " DP8200InOutString:Constructor", ResourceLibrary.Brand.Properties.Resources.WindowTitle);
            }
        }
        /// <summary>
        /// startPos and length count tokens, not characters; a range outside the list makes
        /// GetRange throw. With sendOP false it only reads. With sendOP true the list is cut down
        /// to that range, and the cut text is returned.
        /// </summary>
        public string Substring(int startPos, int length, bool sendOP)
        {
            if (sendOP == false)
            {
                return string.Join("", inOutStringList.GetRange(startPos, length).ToArray());
            }

            List<string> newInOutStringList = new List<string>(inOutStringList.GetRange(startPos, length));
            inOutStringList.Clear();
            inOutStringList = new List<string>(newInOutStringList);

            return ToString();
        }
        public override string ToString()
        {
            return string.Join("", this.inOutStringList.ToArray());
        }
        public string Replace(string strToReplace, string replacementString)
        {
            try
            {
                int len = strToReplace.Length;
                // This quick check joins only the single-character tokens. A match that would span
                // a multi-character token cannot pass the token-by-token comparison below either.
                if (string.Join("", (from s in inOutStringList where s.Length == 1 select s).ToArray()).Contains(strToReplace))
                {
                    int i = 0;
                    while (i < inOutStringList.Count)
                    {
                        if (inOutStringList[i] == strToReplace[0].ToString())
                        {
                            // The window must hold len tokens whose joined text equals the search
                            // string. Any multi-character token in it makes the text longer, so it
                            // does not match.
                            if (i + len <= inOutStringList.Count && Substring(i, len, false).CompareTo(strToReplace) == 0)
                            {
                                this.inOutStringList.RemoveRange(i, len);
                                int temp = i;
                                // The replacement goes in one character per token, and i moves
                                // past it, so inserted text is not searched again. Example: tokens
                                // a,b,c,b,c with "bc" to "X" become a,X,X, and i ends at 3.
                                foreach (char c in replacementString)
                                {
                                    this.inOutStringList.Insert(temp++, c.ToString());
                                    i++;
                                }
                            }
                            else
                            {
                                i++;
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }// end of loop
                }// end of if
            }
            catch (Exception exception)
            {
                // An empty search string makes strToReplace[0] throw here. The list is then
                // returned as it is.
                System.Windows.MessageBox.Show(exception.Message + " DP8200InOutString.Replace", ResourceLibrary.Brand.Properties.Resources.WindowTitle);
            }
            return ToString();
        }
        #endregion

        // Reverse string using character arrays
        public string ReverseString(string s)
        {
            // Create character array from 
            // characters of string s
            char[] c = s.ToCharArray();

            // Reverse character array
            Array.Reverse(c);

            // Return string from reversed character array
            return new string(c);
        }
    }
}
