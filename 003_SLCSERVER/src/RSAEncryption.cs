using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using System.Windows.Forms;
namespace SLC_SERVER
{
    /// <summary>
    /// Messages are RSA-encrypted in blocks and Base64-encoded, with 1024-bit keys from Data\Keys.
    /// A file is written as an AES body followed by the RSA-encrypted AES key.
    /// </summary>
    class RSAEncryption
    {
        String FilePath;
        String Reciever;
        bool Done;

        private static readonly RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

        public RSAEncryption()
        {
            Done = false;
        }

        #region AES key generating
        // Returns a cryptographically random number in [0, range)
        private static int SecureRandom(int range)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            // range must be at least 1, since 0 throws DivideByZeroException. Example: range 26
            // gives 0 to 25.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)range);
        }

        private string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // 65 is 'A', so each character is an uppercase letter from A to Z before the
                // optional lowering.
                ch = Convert.ToChar(65 + SecureRandom(26));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        // Generates a random number between the two inputs
        private int RandomNumber(int min, int max)
        {
            // max must exceed min. The result lies in [min, max).
            return min + SecureRandom(max - min);
        }
        // Eight random characters below the surrogates: their 16 bytes (UnicodeEncoding) are the AES key and IV
        public string GetAESKey()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < 8; i++)
                builder.Append((char)SecureRandom(0xD800));
            return builder.ToString();
        } 
        #endregion

        #region Generate RSA keys

        /// <summary>
        /// Overwrites both key files, and Data\Keys must already exist. ToXmlString(true) includes
        /// the private parameters, while false gives only the public ones.
        /// </summary>
        public static void GenerateKeys(int KeySize)
        {
            RSACryptoServiceProvider myRSA = new RSACryptoServiceProvider(KeySize);
            StreamWriter sw = new StreamWriter(Application.StartupPath + "\\Data\\Keys\\ServerPrivate.xml");
            string p = myRSA.ToXmlString(true);
            sw.Write(p);
            sw.Close();
            sw = new StreamWriter(Application.StartupPath + "\\Data\\Keys\\ServerPublic.xml");
            string e = myRSA.ToXmlString(false);
            sw.Write(e);
            sw.Close();
        } 
        #endregion

        #region Encrypt message
        public static string EncryptMessage(string Message , string Reciever)
        {
            try
            {
                // FromXmlString replaces this key size with that of the loaded key. ModulusSize
                // and DecryptMessage both assume a 1024-bit recipient key.
                RSACryptoServiceProvider myRSA = new RSACryptoServiceProvider(1024);

                StreamReader sr = new StreamReader(Application.StartupPath + "\\Data\\Keys\\" + Reciever + ".xml");
                string p = sr.ReadToEnd();
                sr.Close();
                myRSA.FromXmlString(p);

                // size of the RSA modulus in bytes
                int ModulusSize = 128;
               
                // getting the array of bytes of the letters 
                byte[] t = System.Text.Encoding.UTF32.GetBytes(Message);
                
                // our block size in RSA (also known as the size of each sub message)
                int BlockSize = ModulusSize - 42;

                 // Number of Array of bytes
                int ByteArraySize = t.Length;
                
                // get the number of complete blocks. this number is used to determined the number leftover bytes.
                int BlockNumber = ByteArraySize / BlockSize;
                
                //to consolidate the result bytes
                StringBuilder sb = new StringBuilder();
                
                // to store  the number of characters in each block (block size) 
                int Block;
               
                // Runs BlockNumber + 1 times. UTF-32 uses 4 bytes per character, so 30 characters
                // = 120 bytes = one 86-byte block plus 34, giving two blocks. 86 stays under the
                // 117 bytes that PKCS#1 v1.5 padding (false) allows in a 128-byte modulus.
                for (int count = 0; count <= BlockNumber; count++)
                {
                    // if the message is not divided properly the last block should be the remaining bytes
                    // which is less than the normal block size
                    if (t.Length - BlockSize * count <= BlockSize)
                    {
                        // When the length is a multiple of 86, zero included, this last pass
                        // encrypts an empty block.
                        Block = ByteArraySize - BlockSize * count;
                    }
                    else
                    {
                        // Each 128-byte result becomes 172 Base64 characters, the fixed size
                        // DecryptMessage splits on. The byte reversal must match the one there.
                        Block = BlockSize;
                    }

                    //And array of bytes to hold the characters    
                    byte[] blockbytes = new byte[Block];

                    // Fill the array of bytes from thease byte array
                    Buffer.BlockCopy(t, BlockSize * count,blockbytes,0, blockbytes.Length);

                    // Encrypt the block with the public key found in the xml file 
                    byte[] encryptedbytes = myRSA.Encrypt(blockbytes, false);

                    // Reverse the order of the encrypted bytes
                    Array.Reverse(encryptedbytes);

                    // append to the string builder the new encrypted block 
                    sb.Append(Convert.ToBase64String(encryptedbytes));
                }
                
                

                // return the encrypted text in base 64 string
                return sb.ToString();


            }
            catch (Exception e)
            {
                MessageBox.Show("Encrypting......" + e.Message);
                // Callers get null on any failure, after a message box.
                return null;
            }
        }
      

         #endregion

        #region Decrypt message

        public static string DecryptMessage(string Message)
        {
            try
            {
                RSACryptoServiceProvider myRSA = new RSACryptoServiceProvider(1024);

                StreamReader sr = new StreamReader(Application.StartupPath + "\\Data\\Keys\\ServerPrivate.xml");
                string p = sr.ReadToEnd();
                sr.Close();
                myRSA.FromXmlString(p);

                //difine the block size
                int blockSize = ((1024 / 8) - 44) * 2 + 4;

                // find the number of cipher blocks in the message
                int NumberOfCblocks = Message.Length / blockSize;

                //array List to store the bytes of the message after decryption
                ArrayList list = new ArrayList();

                // (128 - 44) * 2 + 4 = 172, the Base64 length of one 128-byte block. Characters
                // past the last whole block are ignored, and fewer than 172 give an empty string.
                for (int i = 0; i < NumberOfCblocks; i++)
                {

                    // Convert the block of text from base 64 string to array of bytes
                    byte[] cipherlBytes = Convert.FromBase64String(Message.Substring(blockSize * i, blockSize));

                    // Reverse the order of the bytes in the cipher bytes array
                    Array.Reverse(cipherlBytes);

                    // add the decrypted block to the arraylist
                    list.AddRange(myRSA.Decrypt(cipherlBytes, false));
                }

                // Get the decrypted bytes and create a string using it
                return System.Text.Encoding.UTF32.GetString((list.ToArray(System.Type.GetType("System.Byte")) as byte[]));

            }
            catch (Exception e)
            {
                MessageBox.Show("Decrypting" + e.Message);
                return null;
            }

        } 
#endregion
 
        #region Encrypt file

        /// <summary>
        /// Blocks the caller. It checks every 10 seconds until encryptFile finishes or its thread
        /// ends, so it takes at least 10 seconds. It returns true only when encryptFile reached its
        /// end.
        /// </summary>
        public bool EncryptFile(string FilePath , string Reciever)
        {
            this.FilePath = FilePath;
            this.Reciever = Reciever;
            Thread et = new Thread(new ThreadStart(encryptFile));
            et.Start();
            do
            {
                Thread.Sleep(10000);
            } while (!Done && et.IsAlive);
            return Done;

        }

        public void encryptFile()
        {
            try
            {
                if (!Directory.Exists(Application.StartupPath + "\\Data\\FilesToSend")) Directory.CreateDirectory(Application.StartupPath + "\\Data\\FilesToSend");
                // The output keeps the file name under Data\FilesToSend and replaces any earlier
                // file there.
                string outFile = Application.StartupPath + "\\Data\\FilesToSend\\" + Path.GetFileName(FilePath);

                CspParameters csp = new CspParameters(1, "Microsoft Strong Cryptographic Provider", "SecureLANCommunicator");
                csp.Flags = CspProviderFlags.UseMachineKeyStore;
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(csp);

                //Load public key of the reciever
                StreamReader sr = new StreamReader(Application.StartupPath + "\\Data\\Keys\\" + Reciever + ".xml");
                string p = sr.ReadToEnd();
                // This replaces the container's key with the recipient's public key.
                rsa.FromXmlString(p);
                sr.Close();



                FileStream fs = new FileStream(outFile, FileMode.Create);

                RijndaelManaged rm = new RijndaelManaged();
                string AESKey = GetAESKey();
                UnicodeEncoding un = new UnicodeEncoding();
                // The 16 bytes serve as both AES key and IV, here and in DecryptFile, so the two
                // must change together.
                byte[] K = un.GetBytes(AESKey);
                // Encrypt the cipher key with the RSA public key
                byte[] encryptedK = rsa.Encrypt(K, false);

                CryptoStream cs = new CryptoStream(fs, rm.CreateEncryptor(K, K), CryptoStreamMode.Write);
                FileStream inFile = new FileStream(FilePath, FileMode.Open);
                int position;



                while ((position = inFile.ReadByte()) != -1)
                    cs.WriteByte((byte)position);
                MessageBox.Show("Everything is OK", "  O K  ");
                inFile.Close();
                // Closing the CryptoStream writes the final padded block. It must happen before
                // the key is appended below.
                cs.Close();
                fs.Close();

                // Layout is the AES body, then the RSA-encrypted key. DecryptFile takes the last
                // 128 bytes as the key, which holds for a 1024-bit recipient key.
                FileStream fstream = new FileStream(outFile, FileMode.Append);
                BinaryWriter bw = new BinaryWriter(fstream);
                try
                {

                    bw.Write(encryptedK);
                    bw.Close();

                }
                finally
                {
                    if (bw != null) bw.Dispose();
                }
                // Set only after the key is appended. EncryptFile returns this value.
                Done = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Encryption faild!", "Error");
                MessageBox.Show(e.Message);
            }
        } 
        #endregion

        #region Decrypt file

        /// <summary>
        /// Expects the layout encryptFile writes and the private key in Data\Keys\MinePrivate.xml.
        /// A file under 128 bytes throws, and the method returns false.
        /// </summary>
        private static bool DecryptFile(string filePath)//If the file is Decrypting sucessfully then return true
        {
            try
            {

                CspParameters csp = new CspParameters(1, "Microsoft Strong Cryptographic Provider", "SecureLANCommunicator");
                csp.Flags = CspProviderFlags.UseMachineKeyStore;
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(csp);

                StreamReader sr = new StreamReader(Application.StartupPath + "\\Data\\Keys\\MinePrivate.xml");
                string p = sr.ReadToEnd();
                rsa.FromXmlString(p);
                sr.Close();

                byte[] d = File.ReadAllBytes(filePath);
                string FileName = Path.GetFileName(filePath);

                byte[] KeyBytes = new byte[128];
                byte[] inFileBytes = new byte[d.Length - 128];

                for (int i = 0; i < d.Length - 128; i++)
                    inFileBytes[i] = d[i];

                for (int i = d.Length - 128, j = 0; i < d.Length; i++, j++)
                    KeyBytes[j] = d[i];

                // Data\Temp must exist. The AES body is written there so it can be read through a
                // CryptoStream.
                BinaryWriter bw = new BinaryWriter(File.Create(Application.StartupPath + "\\Data\\Temp\\" + FileName + ".slc"));
                try
                {

                    bw.Write(inFileBytes);
                    bw.Close();

                }
                finally
                {
                    if (bw != null) bw.Dispose();
                }
                byte[] c = rsa.Decrypt(KeyBytes, false);


                FileStream inFile = new FileStream(Application.StartupPath + "\\Data\\Temp\\" + FileName + ".slc", FileMode.Open);
                RijndaelManaged DRs = new RijndaelManaged();
                CryptoStream cs = new CryptoStream(inFile, DRs.CreateDecryptor(c, c), CryptoStreamMode.Read);

                MemoryStream outFile = new MemoryStream();

                int position;

                while ((position = cs.ReadByte()) != -1 /*Chek the end's of Encrypted file*/)
                    outFile.WriteByte((byte)position);
                outFile.Close();
                cs.Close();
                inFile.Close();

                // Once the whole file is decrypted it takes the place of the encrypted file
                File.Delete(filePath);
                // ToArray still works after the MemoryStream is closed.
                File.WriteAllBytes(filePath, outFile.ToArray());
                File.Delete(Application.StartupPath + "\\Data\\Temp\\" + FileName + ".slc");
                MessageBox.Show("Everything is OK", "OK");

            }
            catch (Exception e)
            {
                MessageBox.Show("----" + e.Message + e.Source + e.InnerException + "=====");
                return false;
            }
            return true;
        } 
        #endregion

    }
}
