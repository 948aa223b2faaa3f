/*
 * Serves one connected user on the server. The constructor starts a thread that reads encrypted
 * lines from that user's socket, decrypts them with the server's private key and routes them by
 * their prefix. Chat and file lines are re-encrypted with the destination user's key and written
 * to that user's socket, which is found through SLC_MAIN.GetTcpClient. Chat lines for a user who
 * is not online are appended to text files under Data\Offline. After the first line arrives,
 * another thread replays this user's stored messages, and an exception in the loop ends the
 * connection through Disconnect.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;
namespace SLC_SERVER
{
    // this is a class for the client crafting,,a client profile basically
    
        class ChatClient
        {
            // these are the end points, we need this to connect to the other client
            private TcpClient tcpClient;
            private StreamReader streamReader;
            Thread MessageRecieverThread;
            string UserName;
            SLC_MAIN s;
            /// <summary>
            /// Set to 1 by the receive loop after its first line, so the offline replay thread
            /// starts once per connection.
            /// </summary>
            private int Flag = 0;
            // now all we need here is a simple constructor,,the constructor is to start the connection to the other client 
            public ChatClient(TcpClient client, string UsrName, SLC_MAIN Server)
            {
                tcpClient = client;
                UserName = UsrName;
                s = Server;
                // The receiver starts consuming the socket as soon as the object is built, and the
                // constructor returns without waiting.
                MessageRecieverThread = new Thread(new ThreadStart(ReceiveMessages));
                MessageRecieverThread.Start();
            }

            private void OfflineMessagesCheck()
            {
                // Each file in this folder is named after the other party and holds one message
                // body per line, as written by the offline branch of ReceiveMessages.
                string OfflineDirPath = Application.StartupPath + "\\Data\\Offline\\" + UserName;
                if (Directory.Exists(OfflineDirPath))
                {
                    string[] FilesInDir = Directory.GetFiles(OfflineDirPath, "*.txt");
                    if (FilesInDir.Length > 0)
                    {
                        foreach (string s in FilesInDir)
                        {
                            // For example, alice.txt yields alice, and each line is sent to this
                            // user as "[Chat][alice](line)".
                            string OFrom = Path.GetFileNameWithoutExtension(s);
                            StreamReader sr = new StreamReader(s);
                            bool Sent = true;
                            // Peek is tested only after a read, so each file produces at least one
                            // send even if it has no lines.
                            do
                            {
                                string MsgToSend = sr.ReadLine();
                                MsgToSend = "[Chat][" + OFrom + "](" + MsgToSend + ")";
                                Thread.Sleep(2000);
                                // The &= keeps Sent false once any line fails, but later lines are
                                // still attempted.
                                Sent &= SendMessage(tcpClient, MsgToSend, UserName);

                            }
                            while (sr.Peek() != -1);
                            sr.Close();
                            // Messages that could not be sent stay for the next sign-in
                            if (Sent)
                                File.Delete(s);
                        }
                    }
                }
                else
                    Directory.CreateDirectory(OfflineDirPath);
            }

            // The main function which sends the messages between the clients
            // we need the client object which we craeted right over to get ahold of the streal in order to be able to write the message
            // then we call flush so the buffered message is written to the stream; returns whether it was sent
            public bool SendMessage(TcpClient tcpClient , string MessageToSend , string Recieve)
            {
                try
                {

                    // A new writer wraps the socket's stream on each call and is never closed, so
                    // the network stream stays open for later sends.
                    StreamWriter clientStreamWriter = new StreamWriter(tcpClient.GetStream());
                    // Recieve picks the key file Data\Keys\<Recieve>.xml whose key encrypts the
                    // line.
                    MessageToSend = RSAEncryption.EncryptMessage(MessageToSend, Recieve);
                    clientStreamWriter.WriteLine(MessageToSend);
                    clientStreamWriter.Flush();
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Server...Send.." + e.ToString());
                    // Any thrown failure, such as a closed socket, is logged and reported as false
                    // instead of propagating.
                    return false;
                }
            }

            // Function to handle client message 
            public void ReceiveMessages()
            {
                try
                {
                    streamReader = new StreamReader(tcpClient.GetStream());
                    // One reader for the whole connection: a line at a time until it ends
                    while (true)
                    {
                        string ClientData = null;
                        string ToWho = null;
                        string FromWho = null;
                        string Msg = null;
                        string ClientMsg = null;
                    
                        ClientData = streamReader.ReadLine();
                        // DecryptMessage returns null on any failure, including the null line
                        // ReadLine gives when the connection ends, and then the Equals call below
                        // throws into the catch, which disconnects.
                        ClientData = RSAEncryption.DecryptMessage(ClientData);

                        if (ClientData.Equals("[PKey]"))
                        {
                            Thread PKeyIncThread = new Thread(new ThreadStart(this.RecieveKey));
                            PKeyIncThread.Start();
                            // This pause gives the key thread a head start before the next line is
                            // read, but nothing waits for it to finish.
                            Thread.Sleep(1000);
                        }

                        if (ClientData.StartsWith("[Chat]"))
                        {
                            // The expected shape is [Chat]<first>{second}(body): for
                            // "[Chat]<alice>{bob}(hi)", ToWho is "alice" (index 7 up to ">{" at
                            // 12), FromWho is "bob" (14 up to "}(" at 17) and Msg is "hi" (19,
                            // length 22-3-17=2).
                            ToWho = ClientData.Substring(7, ClientData.IndexOf(">{") - 7);
                            FromWho = ClientData.Substring(ClientData.IndexOf(">{") + 1 + 1, ClientData.IndexOf("}(") - ClientData.IndexOf(">{") - 2);
                            Msg = ClientData.Substring(ClientData.IndexOf("}(") + 1 + 1, ClientData.Length - 3 - ClientData.IndexOf("}("));

                            // The first field becomes the bracketed tag, e.g. "[Chat][alice](hi)",
                            // and the line goes to the second field's connection, encrypted with
                            // that user's key.
                            ClientMsg = ClientData.Substring(0, 6) + "[" + ToWho + "](" + Msg + ")";

                            TcpClient d = SLC_MAIN.GetTcpClient(FromWho);
                            if (d != null)
                            {
                                SendMessage(d, ClientMsg, FromWho);
                            }
                            else
                            {
                                if (d == null)
                                {
                                    string OfflineBase = Application.StartupPath + "\\Data\\Offline";
                                    string UserDir = OfflineBase + "\\" + FromWho;
                                    // The file layout matches what OfflineMessagesCheck reads back
                                    // for the recipient, here Data\Offline\bob\alice.txt.
                                    string UserPath = UserDir + "\\" + ToWho + ".txt";
                                    // Both checks reject names that resolve outside their folder,
                                    // such as "..\x", so the file cannot be placed elsewhere.
                                    if (IsInsideFolder(OfflineBase, UserDir) && IsInsideFolder(UserDir, UserPath))
                                    {
                                        if (!Directory.Exists(UserDir))
                                        {
                                            Directory.CreateDirectory(UserDir);
                                        }
                                        // Append creates the file if needed, so several stored
                                        // messages accumulate one per line in arrival order.
                                        FileStream OfflineFs = new FileStream(UserPath, FileMode.Append);
                                        StreamWriter os = new StreamWriter(OfflineFs);
                                        os.WriteLine(Msg);
                                        os.Close();
                                        OfflineFs.Close();
                                    }
                                }

                            }
                        }
                        else
                        {
                            // File lines use the same layout and rewrite as chat lines, but they
                            // are dropped when the destination is offline.
                            if (ClientData.StartsWith("[File]"))
                            {
                                ToWho = ClientData.Substring(7, ClientData.IndexOf(">{") - 7);
                                FromWho = ClientData.Substring(ClientData.IndexOf(">{") + 1 + 1, ClientData.IndexOf("}(") - ClientData.IndexOf(">{") - 2);
                                Msg = ClientData.Substring(ClientData.IndexOf("}(") + 1 + 1, ClientData.Length - 3 - ClientData.IndexOf("}("));

                                ClientMsg = ClientData.Substring(0, 6) + "[" + ToWho + "](" + Msg + ")";

                                TcpClient d = SLC_MAIN.GetTcpClient(FromWho);
                                if (d != null)
                                {
                                    SendMessage(d, ClientMsg, FromWho);
                                }
                            }
                            else
                            {
                                if (ClientData.StartsWith("[SendFile-"))
                                {
                                    int SecMark1Pos = ClientData.IndexOf("]<");
                                    int SecMark2Pos = ClientData.IndexOf("*$*");
                                    // The expected shape is
                                    // [SendFile-name*$*middle]<first>{second}: for
                                    // "[SendFile-a.txt*$*42]<alice>{bob}", FileName is "a.txt",
                                    // ToWho is "alice", FromWho is "bob" and the middle part is
                                    // "42".
                                    string FileName = ClientData.Substring(10, SecMark2Pos - 10);
                                    ToWho = ClientData.Substring(SecMark1Pos + 2, ClientData.IndexOf(">{") - (ClientData.IndexOf("]<") + 2));
                                    FromWho = ClientData.Substring(ClientData.IndexOf(">{") + 2, ClientData.Length - 1 - (ClientData.IndexOf(">{") + 2));
                                    string KeyPath = Application.StartupPath + "\\Data\\Keys\\" + ToWho + ".xml";
                                    if (IsInsideFolder(Application.StartupPath + "\\Data\\Keys", KeyPath))
                                    {
                                        StreamReader sr = new StreamReader(KeyPath);
                                        string p = sr.ReadToEnd();
                                        sr.Close();
                                        TcpClient d = SLC_MAIN.GetTcpClient(FromWho);
                                        // The contents of the first user's key file follow the
                                        // '|', e.g. "[SendFile]<a.txt>{alice}(42)|<xml>", and the
                                        // line goes to the second user.
                                        string Msg2Send = "[SendFile]<" + FileName + ">{" + ToWho + "}(" + ClientData.Substring(SecMark2Pos + 3, SecMark1Pos - (SecMark2Pos + 3)) + ")|" + p;
                                        if (d != null)
                                        {
                                            SendMessage(d, Msg2Send, FromWho);
                                        }
                                    }
                                }
                                else
                                {
                                    if (ClientData.Equals("[SignOff]"))
                                    {
                                        // Disconnect does not break out of the loop, which runs
                                        // until a read or parse throws.
                                        Disconnect();
                                    }
                                }
      
                            }

                        }
                        // Replay starts only after the client has sent something, such as its key,
                        // and never again on this connection.
                        if (Flag == 0)
                        {

                            Thread OfflineMessagesThread = new Thread(new ThreadStart(OfflineMessagesCheck));
                            OfflineMessagesThread.Start();
                            Flag = 1;
                        }
                    }
                }
                catch
                {
                    Disconnect();
                }
            }

            private static bool IsInsideFolder(string baseFolder, string path)
            {
                // Appending the separator makes a sibling such as Offline2 fail the prefix test
                // against Offline, and the length test rejects the base folder itself, e.g. an
                // empty user name.
                string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }

            private void Disconnect()
            {
                try
                {

                    // The user leaves the server's online list before the socket closes, and
                    // exceptions from a repeated call are swallowed.
                    s.RemoveOnlineUser(tcpClient, UserName);
                    tcpClient.GetStream().Close();
                    tcpClient.Close();
                }
                catch { }
            }
            private void RecieveKey()
            {
                try
                {
                    // The key is stored as Data\Keys\<UserName>.xml, the file that sends to this
                    // user encrypt with, and failures are ignored.
                    FileManager.RecieveFile(UserName + ".xml", Application.StartupPath + "\\Data\\Keys\\" + UserName + ".xml");
                }
                catch
                {
                }
            }
        }

     }
