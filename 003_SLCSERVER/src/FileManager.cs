using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace SLC_SERVER
{
    /// <summary>
    /// Files and keys travel one TCP connection each: connect, the file's bytes, close.
    /// The server takes the clients' public keys on port 6126.
    /// </summary>
    class FileManager
    {
        private const int KeyPort = 6126;
        private static TcpListener KeyListener;

        public static void StartTCPListener()
        {
            if (KeyListener != null)
                return;
            KeyListener = new TcpListener(IPAddress.Any, KeyPort);
            KeyListener.Start();
        }

        /// <summary>
        /// Accepts the next connection on the key port and writes what arrives to SavePath
        /// </summary>
        public static void RecieveFile(string FileName, string SavePath)
        {
            TcpClient client = KeyListener.AcceptTcpClient();
            try
            {
                FileStream fs = new FileStream(SavePath, FileMode.Create);
                try
                {
                    client.GetStream().CopyTo(fs);
                }
                finally
                {
                    fs.Close();
                }
            }
            finally
            {
                client.Close();
            }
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
