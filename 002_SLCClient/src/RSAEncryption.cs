/*
 * Encrypts and decrypts text messages and files for a named recipient, using RSA keys stored as
 * XML files in Data\Keys under the startup folder. A message is turned into UTF-32 bytes and cut
 * into 86-byte chunks. Each chunk is RSA-encrypted, byte-reversed and Base64-encoded, and the
 * pieces are joined; decryption cuts the text back into 172-character pieces. A file is
 * AES-encrypted with a random 16-byte key, and that key is RSA-encrypted and appended after the
 * ciphertext, so decryption splits off the trailing 128 bytes. File encryption runs on a worker
 * thread that gets its inputs from static fields and reports success through the static Done flag,
 * which EncryptFile polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
namespace SLC_Client
{
    class RSAEncryption
    {
        /// <summary>
        /// Set to true by encryptFile only after the whole output file, including the appended key,
        /// is written; EncryptFile reads it and resets it.
        /// </summary>
        private static bool Done = false;
        /// <summary>
        /// Set by EncryptFile just before it starts the worker thread, because the thread entry
        /// point takes no parameters.
        /// </summary>
        private static string FilePath,Reciever;
        private static readonly RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        /// <summary>
        /// Every other member is static; constructing an instance only resets Done.
        /// </summary>
        public RSAEncryption()
        {
            Done = false;
        }

        /// <summary>
        /// Keeps the top 53 bits of a random 64-bit value and divides by 2^53, giving a uniform
        /// double in [0, 1) that uses the full precision of a double's mantissa.
        /// </summary>
        static double NextDouble()
        {
            byte[] bytes = new byte[8];
            rng.GetBytes(bytes);
            return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
        }

        static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // Flooring 26 * [0,1) + 65 gives 65..90, the character codes of 'A' to 'Z'.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        static int RandomNumber(int min, int max)
        {
            // The result lies in [min, max), so max is excluded; for example, min=1 and max=7 give
            // 1..6, and min == max returns min.
            return min + (int)Math.Floor((max - min) * NextDouble());
        }
        // Eight random characters below the surrogates: their 16 bytes (UnicodeEncoding) make a full AES key
        public static string GetAESKey()
        {
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < 8; i++)
                key.Append((char)Math.Floor(0xD800 * NextDouble()));
            return key.ToString();
        }
        public static void GenerateKeys(int KeySize)
        {
            // Each call creates a fresh key pair of KeySize bits and overwrites both files.
            // ToXmlString(true) includes the private parameters, and ToXmlString(false) includes
            // only the modulus and exponent.
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(KeySize);
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Data\\Keys");
            StreamWriter fileWriter = new StreamWriter(Application.StartupPath + "\\Data\\Keys\\MinePrivate.xml");
            string keys = provider.ToXmlString(true);
            fileWriter.Write(keys);
            fileWriter.Close();
            fileWriter = new StreamWriter(Application.StartupPath + "\\Data\\Keys\\MinePublic.xml");
            string publicKey = provider.ToXmlString(false);
            fileWriter.Write(publicKey);
            fileWriter.Close();
        }

        public static string EncryptMessage(string Message, string Reciever)
        {
            try
            {
                RSACryptoServiceProvider RSAprovider = new RSACryptoServiceProvider(1024);
                // The recipient name maps directly to Data\Keys\<name>.xml, which must hold that
                // recipient's public key.
                StreamReader fileReader = new StreamReader(Application.StartupPath + "\\Data\\Keys\\" + Reciever + ".xml");
                string PublicKey = fileReader.ReadToEnd();
                fileReader.Close();
                RSAprovider.FromXmlString(PublicKey);
                int ModulusSize = 128;
                byte[] data = Encoding.UTF32.GetBytes(Message);
                // 128 bytes is the modulus length of a 1024-bit key, so each chunk carries 128 -
                // 42 = 86 plaintext bytes.
                int Size = ModulusSize - 42;
                int Length = data.Length;
                // The loop runs range + 1 times. For example, a 30-character message is 120 UTF-32
                // bytes, so range = 1 and the chunks are 86 and 34 bytes. When the length is an
                // exact multiple of 86, or the message is empty, the last chunk is empty and is
                // still encrypted into its own piece.
                int range = Length / Size;
                StringBuilder Encrypting = new StringBuilder();
                int sizeLeft;
                for (int i = 0; i <= range; i++)
                {
                    if (Length - Size * i <= Size)
                    {
                        sizeLeft = Length - Size * i;
                    }
                    else
                    {
                        sizeLeft = Size;
                    }
                    byte[] blockbytes = new byte[sizeLeft];
                    Buffer.BlockCopy(data, Size * i, blockbytes, 0, blockbytes.Length);
                    byte[] encryptedMessage = RSAprovider.Encrypt(blockbytes, false);
                    // DecryptMessage reverses each block back before decrypting, so both sides
                    // must keep this step.
                    Array.Reverse(encryptedMessage);
                    // Each 128-byte ciphertext becomes 172 Base64 characters (43 four-character
                    // groups, the last one padded). DecryptMessage depends on this fixed length to
                    // split the string.
                    Encrypting.Append(Convert.ToBase64String(encryptedMessage));
                }
                return Encrypting.ToString();
            }
            catch (Exception e)
            {
                // Any failure, such as a missing key file or bad XML, shows the error and returns
                // null, so callers must handle null.
                MessageBox.Show("Encrypting......" + e.Message);
                return null;
            }
            
        }
        public static string DecryptMessage(string Message)
        {
            try
            {
                RSACryptoServiceProvider RSAprovider = new RSACryptoServiceProvider(1024);
                StreamReader fileReader = new StreamReader(Application.StartupPath + "\\Data\\Keys\\MinePrivate.xml");
                string PrivateKey = fileReader.ReadToEnd();
                fileReader.Close();
                RSAprovider.FromXmlString(PrivateKey);
                // Uses the 172-character block length from EncryptMessage. Because of the integer
                // division, trailing characters beyond a multiple of 172 are ignored.
                int size = 172;
                int range = Message.Length / size;
                ArrayList Decrypting = new ArrayList();
                for (int i = 0; i < range; i++)
                {
                    byte[] encryptedPart = Convert.FromBase64String(Message.Substring(size * i, size));
                    Array.Reverse(encryptedPart);
                    // Decrypted chunks are appended in order, and bytes are joined before
                    // decoding. A UTF-32 character split across two chunks is therefore
                    // reassembled correctly.
                    Decrypting.AddRange(RSAprovider.Decrypt(encryptedPart, false));
                }
                // ArrayList holds boxed bytes, so ToArray with the Byte type is needed to get a
                // byte[] back for decoding.
                return Encoding.UTF32.GetString(Decrypting.ToArray(Type.GetType("System.Byte")) as byte[]);
            }
            catch (Exception e)
            {
                MessageBox.Show("Decrypting" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Blocks the caller, checking once per second. It returns true once the worker sets Done,
        /// and false if the thread ends without setting it, which happens when encryptFile catches
        /// an exception. Done is checked after alive is read, so a thread that set Done and then
        /// exited still counts as success.
        /// </summary>
        public static bool EncryptFile(string FilePath,string Reciever)
        {
            RSAEncryption.FilePath = FilePath;
            RSAEncryption.Reciever = Reciever;
            Thread EncryptFile = new Thread(encryptFile);
            EncryptFile.Start();
            while (true)
            {
                Thread.Sleep(1000);
                bool alive = EncryptFile.IsAlive;
                if (Done == true)
                {
                    Done = false;
                    return true;
                }
                if (!alive)
                    return false;
            }
        }
        public static void encryptFile()
        {
            try
            {
                if (!Directory.Exists(Application.StartupPath + "\\Data\\FilesToSend"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Data\\FilesToSend");
                // The output goes to Data\FilesToSend under the same file name, overwriting any
                // earlier file with that name.
                string output = Application.StartupPath + "\\Data\\FilesToSend\\" + Path.GetFileName(FilePath); 
                CspParameters cspPara = new CspParameters(1, "Microsoft Strong Cryptographic Provider", "SecureLANCommunicator");
                cspPara.Flags = CspProviderFlags.UseMachineKeyStore;
                // The machine-store container only hosts the provider; FromXmlString then loads
                // the recipient's public key into it.
                RSACryptoServiceProvider RsaProvider = new RSACryptoServiceProvider(cspPara);
                StreamReader sReader = new StreamReader(Application.StartupPath+"\\Data\\Keys\\"+Reciever+".xml");
                string publicKey = sReader.ReadToEnd();
                RsaProvider.FromXmlString(publicKey);
                sReader.Close();
                // Create instance of Aes for
                // symetric encryption of the data.
                FileStream fsEncrypted = new FileStream(output, FileMode.Create);
                RijndaelManaged aesManaged = new RijndaelManaged();
                // 16 random bytes form a 128-bit AES key. The same bytes are passed as both key
                // and IV, and DecryptFile mirrors this.
                byte[] bb = new byte[16];
                rng.GetBytes(bb);
                // For a 1024-bit recipient key this ciphertext is 128 bytes, which is the exact
                // length DecryptFile cuts from the end.
                byte[] key = RsaProvider.Encrypt(bb, false);
                CryptoStream csEncrypt = new CryptoStream(fsEncrypted, aesManaged.CreateEncryptor(bb, bb), CryptoStreamMode.Write);
                FileStream Input = new FileStream(FilePath, FileMode.Open);
                int data;
                while ((data = Input.ReadByte()) != -1)
                {
                    csEncrypt.WriteByte((byte)data);
                }
                MessageBox.Show("Everything is OK", "  O K  ");
                Input.Close();
                // The CryptoStream must be closed before the file is reopened for appending.
                // Closing writes the final padded block; otherwise the key would land before the
                // end of the ciphertext.
                csEncrypt.Close();
                fsEncrypted.Close();
                // The resulting layout is AES ciphertext followed immediately by the encrypted
                // key, with no length field or separator.
                FileStream fileToEdit = new FileStream(output, FileMode.Append);
                using (BinaryWriter writer = new BinaryWriter(fileToEdit))
                {
                    writer.Write(key);
                    writer.Close();
                }
                // Done is set before the key file is deleted, so EncryptFile may return while the
                // deletion is still pending.
                Done = true;

                // The recipient's key file is removed after use unless it is ServerPublic.xml, so
                // a later send to the same recipient needs the key file again.
                if (!Path.GetFileName( Application.StartupPath + "\\Data\\Keys\\" + Reciever + ".xml").Equals("ServerPublic.xml"))
                    File.Delete(Application.StartupPath + "\\Data\\Keys\\" + Reciever + ".xml");
            }
            catch (Exception except)
            {
                // Done stays false here, so EncryptFile returns false once the thread ends.
                MessageBox.Show(except.Message, "Error");
            }
        }

        /// <summary>
        /// Reverses encryptFile in place: the file at filePath is replaced by its plaintext. It
        /// returns false on any exception.
        /// </summary>
        public static bool DecryptFile(string filePath)
        {
            try
            {
                if(!Directory.Exists(Application.StartupPath + "\\Data\\Temp"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Data\\Temp");
                CspParameters cspPara = new CspParameters(1, "Microsoft Strong Cryptographic Provider", "SecureLANCommunicator");
                cspPara.Flags = CspProviderFlags.UseMachineKeyStore;
                RSACryptoServiceProvider RsaProvider = new RSACryptoServiceProvider(cspPara);
                StreamReader sReader = new StreamReader(Application.StartupPath + "\\Data\\Keys\\MinePrivate.xml");
                string privateKey = sReader.ReadToEnd();
                RsaProvider.FromXmlString(privateKey);
                sReader.Close();

                //get file name
                byte[] Pack =  System.IO.File.ReadAllBytes(filePath);
                string a = Path.GetFileName(filePath);
                // The fixed 128 must match the RSA output length of the private key. A file
                // shorter than 128 bytes gives a negative array size and ends in the catch block.
                byte[] encryptedKey = new byte[128];
                //get the encrypted key
                byte[] EncryptedPack = new byte[Pack.Length - 128];
                for (int i = 0; i < (Pack.Length - 128); i++)
                    EncryptedPack[i] = Pack[i];
                for (int i = Pack.Length - 128, j = 0; i < Pack.Length; i++, j++)
                    encryptedKey[j] = Pack[i];
                //rewrite the new file again
                using (BinaryWriter writer = new BinaryWriter(File.Create(Application.StartupPath + "\\Data\\Temp\\" + a + ".slc")))
                {
                    writer.Write(EncryptedPack);
                    writer.Close();
                }
                // Use RSACryptoServiceProvider to decrypt the AES key.
                byte[] key = RsaProvider.Decrypt(encryptedKey, false);

                // Create instance of Aes for
                // symetric decryption of the data.
                FileStream fs = new FileStream(Application.StartupPath + "\\Data\\Temp\\" + a + ".slc", FileMode.Open);
                RijndaelManaged aesManaged = new RijndaelManaged();

                // The decrypted key also serves as the IV, matching encryptFile.
                CryptoStream cs = new CryptoStream(fs, aesManaged.CreateDecryptor(key, key), CryptoStreamMode.Read);
                MemoryStream Output = new MemoryStream();
                int data;
                while ((data = cs.ReadByte()) != -1)
                {
                    Output.WriteByte((byte)data);
                }
                Output.Close();
                cs.Close();
                fs.Close();
                //Replace the selected file once all of it is decrypted
                File.Delete(filePath);
                File.WriteAllBytes(filePath, Output.ToArray());
                // The temporary copy is removed only on success; after a failure it stays in
                // Data\Temp.
                File.Delete(Application.StartupPath + "\\Data\\Temp\\" + a + ".slc");
                MessageBox.Show("Everything is OK", "OK");
            }
            catch (Exception e)
            {
                MessageBox.Show("----"+e.Message + e.Source + e.InnerException + "=====");
                return false;
            }
            return true;
            
        }
        
    }
}
