/*
 * Renders text to a black-on-white bitmap in bold 10-pixel Arial, and decodes percent-escaped
 * strings, with hexVal mapping each hex digit to 0–15 for ConvertMKR.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;

namespace Bravilio.Mvvm.Domain;
using System.Windows;
using System.Windows.Media;
using System;
using System.Drawing;

public class BitmapImageProcessing
{
	public static Bitmap StringToBmp(string text)
	{
		// A 1x1 bitmap only supplies a Graphics to measure the text, so the real bitmap can be
		// sized to fit it.
		var measureString = new Bitmap(1, 1);
		var font = new Font("Arial", 10, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
		var g = Graphics.FromImage(measureString);
		var stringSize = g.MeasureString(text, font);

		var width = (int)stringSize.Width;
		var height = (int)stringSize.Height;
		
		var bitmap = new Bitmap(width, height);

		g = Graphics.FromImage(bitmap);
		g.Clear(System.Drawing.Color.White);

		g.SmoothingMode = SmoothingMode.AntiAlias;
		g.TextRenderingHint = TextRenderingHint.AntiAlias;
		g.DrawString(text, font, new System.Drawing.SolidBrush(System.Drawing.Color.Black), 0, 0);

		return bitmap;

	}
	
	private static int hexVal(char c)
	{
		if (c >= '0' && c <= '9')
			return c - '0';
		if (c >= 'a' && c <= 'f')
			return c - 'a' + 10;
		if (c >= 'A' && c <= 'F')
			return c - 'A' + 10;

		return -1;
	}

	public static string ConvertMKR(string asciiString)
	{
		string sb = "";
		int hex;
		char[] chars = asciiString.ToCharArray();

		for (int i = 0; i < chars.Length;)
		{
			if (chars[i] == '%')
			{

				// The two digits after '%' form one character, e.g. "%41" gives (4<<4)+1 = 65,
				// which is 'A', and the index then skips all three characters.
				hex = (hexVal(chars[i + 1]) << 4) + hexVal(chars[i + 2]); //convert hex to binary

				Byte[] byt = new Byte[1];
				byt[0] = (Byte)hex;
				sb += (char)byt[0];

				i += 3;
			}
			else
			{
				sb += chars[i];
				i += 1;
			}
		}

		return sb;
	}

}
