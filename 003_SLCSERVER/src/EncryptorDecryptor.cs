using System;

namespace SLC_SERVER
{
    /// <summary>
    /// Each 3 input chars become 4 output chars from cvt, with '=' padding the last group of 4.
    /// Only the low 8 bits of each char are encoded.
    /// </summary>
    public class EncryptorDecryptor
    {
        // Our own base64 conversion string
        private static string cvt = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

        // Character to use for padding/unused space (not A-Za-z0-9+/)
        private const char fillchar = '=';

        //Encrypt Function
        //Same as Base64 Encryption
        public static string Encrypt(string data)
        {
            int b, i;

            // How many characters will we need to encode?
            int c = data.Length;

            // Where will put our converted characters?
            string result = "";

            // Loop until done
            for (i = 0; i < c; i++)
            {
                // Encode the first sixbits
                b = (data[i] >> 2) & 0x3f;
                // Example: "Man" encodes to "TWFu". 'M' is 77, and 77 >> 2 = 19, which is 'T'.
                result += cvt[b];

                // Encode the last 2 bits of this byte + 4 more
                b = (data[i] << 4) & 0x3f;
                // The pre-increment moves to the group's second char. When that char is missing,
                // the low 2 bits of the first char still go out, so "M" gives "TQ==".
                if (++i < c) b |= (data[i] >> 4) & 0xf;
                result += cvt[b];

                // Do we have anymore data to encode?
                if (i < c)
                {
                    // Encode the last 4 bits of this byte + 2 more
                    b = (data[i] << 2) & 0x3f;
                    if (++i < c) b |= (data[i] >> 6) & 0x3;
                    result += cvt[b];
                }
                else
                {
                    // No data left to encode, so pad with '='
                    i++;
                    result += fillchar;
                }

                // Do we have any more data to encode?
                if (i < c)
                {
                    // Encode the last 6 bits
                    b = (data[i]) & 0x3f;
                    result += cvt[b];
                }
                else
                {
                    // No data left to encode, so pad with '='
                    result += fillchar;
                }
            }

            // Return result string
            return (result);
        }

        //Decrypt Function
        //Same as Base64 Decryption
        public static string Decrypt(string data)
        {
            // Input must be whole 4-char groups. With a single char left in the last group, the
            // data[i] read below is past the end.
            string result = "";
            int i = 0;
            char c1, c2;

            int c = data.Length;
            while (i < c)
            {

                // Decode the next 6 bits
                c1 = (char)cvt.IndexOf(data[i++]);

                // Decode the last 2 bits and the next 4 bits
                c2 = (char)cvt.IndexOf(data[i]);
                // The first sextet fills bits 7-2 and the second sextet's top 2 bits fill bits
                // 1-0.
                c1 = (char)((c1 << 2) | (((c2) >> 4) & 0x3));

                // Add this to result
                result += c1;

                // Do we have any more data to process?
                if (++i < c)
                {
                    // Check for fill character
                    c1 = data[i];
                    // Padding ends decoding, so nothing after the first '=' is read.
                    if (fillchar == c1) break;
                    c1 = (char)cvt.IndexOf(c1);
                    c2 = (char)(((c2 << 4) & 0xf0) | ((c1 >> 2) & 0xf));

                    // Add to result
                    result += c2;
                }

                // Do we have any more data to process?
                if (++i < c)
                {
                    // Check for fill character
                    c2 = data[i];
                    if (fillchar == c2) break;
                    c2 = (char)cvt.IndexOf(c2);
                    c1 = (char)(((c1 << 6) & 0xc0) | c2);

                    // Add to result
                    result += c1;
                }
                // Steps past the group's fourth char, which was consumed above.
                ++i;
            }

            // Return result
            return (result);

        }

    }
}
