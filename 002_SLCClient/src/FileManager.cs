using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace SLC_Client
{
    /// <summary>
    /// Files and keys travel one TCP connection each: connect, the file's bytes, close.
    /// A client listens on port 6125 only while it awaits a file or the server's key.
    /// </summary>
    class FileManager
    {
        private const int FilePort = 6125;

        public static TcpListener StartListener()
        {
            TcpListener listener = new TcpListener(IPAddress.Any, FilePort);
            listener.Start();
            return listener;
        }

        /// <summary>
        /// Takes the bytes of the next connection into SavePath, then closes the listener
        /// </summary>
        public static void Recieve(TcpListener listener, string SavePath)
        {
            try
            {
                TcpClient client = listener.AcceptTcpClient();
                FileStream fs = new FileStream(SavePath, FileMode.Create);
                try
                {
                    client.GetStream().CopyTo(fs);
                }
                finally
                {
                    fs.Close();
                    client.Close();
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Opens the listener, then takes one file into SavePath on a background thread and
        /// decrypts it there in place
        /// </summary>
        /// <returns>Where the sender is to send it: local IP:6125</returns>
        public static string RecieveFile(string FileName, string SavePath)
        {
            TcpListener listener = StartListener();
            Thread RecieveThread = new Thread(() =>
            {
                Recieve(listener, SavePath);
                RSAEncryption.DecryptFile(SavePath);
            });
            RecieveThread.IsBackground = true;
            RecieveThread.SetApartmentState(ApartmentState.STA);
            RecieveThread.Start();
            return Dns.GetHostByName(Dns.GetHostName()).AddressList[0] + ":" + FilePort;
        }

        /// <summary>
        /// Connects to IP:Port, sends the file's bytes and closes
        /// </summary>
        public static void SendFile(string FilePath, string IP, string Port)
        {
            byte[] data = File.ReadAllBytes(FilePath);
            TcpClient client = new TcpClient(IP, Convert.ToInt32(Port));
            try
            {
                client.GetStream().Write(data, 0, data.Length);
            }
            finally
            {
                client.Close();
            }
        }
    }
}
