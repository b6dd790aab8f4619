namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Element-wise operations that apply to arrays of equal length.
    /// </summary>
    internal static class ExtensionByteCopy
    {
        /// <summary>
        /// Copy the contents of an array into this array.
        /// </summary>
        /// <param name="inAry">The input array.</param>
        public static void CopyArrayToThisArray(this byte[] ary, byte[] inAry)
        {
            // When the lengths differ, nothing is copied and no error is reported.
            if (ary.Length != inAry.Length) return;

            for (int i = 0; i < ary.Length; i++)
            {
                ary[i] = inAry[i];
            }
        }

        /// <summary>
        /// ANDs each byte with the matching byte of inAry in place, for example 0xF0 &amp; 0x3C =
        /// 0x30; when the lengths differ, the array is left unchanged.
        /// </summary>
        public static void AndContentsOfThisArray(this byte[] ary, byte[] inAry)
        {
            if (ary.Length != inAry.Length) return;

            for (int i = 0; i < ary.Length; i++)
            {
                ary[i] &= inAry[i];
            }
        }
    }
}
