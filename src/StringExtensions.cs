using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

public static class StringExtensions
{
	/// <summary>
	/// Hashes the UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex digits.
	/// </summary>
	public static string MD5( this string strToEncrypt) 
	{
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // encrypt byte array
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert encrypted bytes back to a string (base 16)
        string hashString = string.Empty;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte is padded to two digits, e.g. 0x0a gives "0a". Unpadded bytes would run
            // together and shorten the result.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        return hashString.PadLeft(32, '0');
	}
	
	public static string EncodeTo64(this string toEncode)
	{
		byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
        string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
        return returnValue;
    }
	
	public static string DecodeFrom64(this string encodedData) 
	{
        // Throws FormatException when the input is not valid Base64.
        byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
        string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
        return returnValue;
	}

    public static string ZeroPadLeft(this string target, int count)
    {
        // For example, "7".ZeroPadLeft(3) gives "007". A string already at or above count comes
        // back unchanged.
        while (target.Length < count)
            target = "0" + target;
        return target;
    }

    public static string ThousandSeparate(this int target)
    {
        // Groups digits with the current culture's separator, e.g. 1234567 gives "1,234,567" under
        // en-US.
        return string.Format("{0:#,0}", target);
	}

    public static string ThousandSeparate(this float target)
    {
        // The float is rounded to a whole number before grouping, e.g. 1234.6f gives "1,235".
        return string.Format("{0:#,0}", target);
    }

    /// <summary> 
    /// Formats camelCase and PascalCase strings to contain spaces for multiple words. Always capitalizes the first letter. 
    /// </summary> 
    /// <param name="pascalCaseString">The camelcase or pascalcase string to convert to a phrase</param> 
    /// <returns></returns> 
    public static string Wordify(this string pascalCaseString)
    {
        // Add a space in front of any capital that has a lower case letter in front of it to start a word. Then get rid of any double spaces created. Or underscores. 
        pascalCaseString =
            Regex.Replace(
            pascalCaseString,
            @"(?<a>(?<!^)((?:[A-Z][a-z])|(?:(?<!^[A-Z]+)[A-Z0-9]+(?:(?=[A-Z][a-z])|$))|(?:[0-9]+)))",
            " ${a}");
        // Capitalize the first word in the sentence if it isn't already capitalized. 
        if (pascalCaseString.Length > 1)
            pascalCaseString = pascalCaseString.Substring(0, 1).ToUpper() + pascalCaseString.Substring(1);
        // Swap underscores out as well. 
        pascalCaseString = pascalCaseString.Replace("_", " ");
        return pascalCaseString;
    }

	/// <summary>
	/// Wraps the specified text at the nearest line break greater than the desired width. Maintains original
	/// line and paragraph breaks.
	/// </summary>
	/// <param name="text">A string containing the desired text. Any non-environment newline
	/// sequences are replaced with environment newline sequences.</param>
	/// <param name="width">An integer indicating the desired wrap point in characters.</param>
	/// <returns>A string containing the wrapped text. All line breaks in the original string are replaced 
	/// with an environment-specific line break sequence (such as CR/LF).</returns>
	public static string Wrap(this string text, int width)
	{
		int pos, next;
		StringBuilder sb = new StringBuilder();
		
		// A width below 1 returns the text unchanged.
		if (width < 1)
			return text;
		
		// Parse paragraph(s)... 
		for (pos = 0; pos < text.Length; pos = next)
		{
			// Find end of paragraph (or, if unbroken, the end of text)
			int eop = text.IndexOf("\n", pos);
			// The last paragraph may have no newline; it then runs to the end of the text.
			if (eop == -1)
				next = eop = text.Length;
			else
				next = eop + 1;
			
			// Copy this paragraph, breaking lines as necessary...
			if (eop > pos)
			{
				do
				{
					int len = eop - pos;
					
					if (len > width) 
						len = BreakLine(text, pos, width);
					
					sb.Append(text, pos, len);
					sb.Append("\n");
					
					// Trim whitespace following break
					pos += len;
					// Whitespace at a break is dropped, so a wrapped line never starts with a
					// space.
					while (pos < eop && Char.IsWhiteSpace(text[pos]))
						pos++;
				}
				while (eop > pos);
			}
			else sb.Append("\n"); // Empty line
		}
		
		string wrappedText = sb.ToString();
		// Every line gets "\n" appended, so the last one is removed here.
		return wrappedText.EndsWith ("\n") ? wrappedText.Substring (0, wrappedText.Length - 1) : wrappedText;
	}

    public static string DecodeHtmlChars(this string aText)
    {
        // For example, "a&#x41;b" splits into "a" and "41;b" and is rejoined as "aAb". parts[0] is
        // the text before the first "&#x".
        string[] parts = aText.Split(new string[] { "&#x" }, StringSplitOptions.None);
        for (int i = 1; i < parts.Length; i++)
        {
            int n = parts[i].IndexOf(';');
            if (n < 0)
                continue;
            string unicodeString = parts[i].Substring(0, n);
            try
            {
                int unicode = Convert.ToInt32(unicodeString, 16);
                parts[i] = ((char)unicode) + parts[i].Substring(n + 1);
            }
            catch { }
        }
        return string.Join(string.Empty, parts);
    }

	/// <summary>
	/// Locates position to break the given line so as to avoid
	/// breaking words.
	/// </summary>
	/// <param name="text">String that contains line of text</param>
	/// <param name="pos">Starting position of line</param>
	/// <param name="max">Maximum line length</param>
	/// <returns>The modified line length</returns>
	private static int BreakLine(string text, int pos, int max)
	{
		// Find last whitespace in line
		int i = max;
		// The search starts at index max, one past the line, so a space just after a full-width
		// line still counts. With width 5, "hello world" breaks as "hello". Callers pass only
		// lines longer than max, so pos + max stays inside the text.
		while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
			i--;
		
		// If no whitespace found, break at maximum length
		if (i < 0)
			return max;
		
		// Find start of whitespace
		while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
			i--;
		
		// Return length of text before whitespace
		return i + 1;
	}

    public static string ProcessGameText(this string aText)
    {
        // Replaces every "<name>" with the logged-in user's name.
        return aText.Replace("<name>", Client.ClientManager.client.Username);
    }
}
