/*
 * Finds devices that answer a UDP broadcast, reads and edits one device's settings, saves or loads
 * those settings as a hex text file, and exports the list of found devices; a TCP listener on port
 * 8899 also answers clients that connect to it. Button_Click broadcasts a request on port 30001,
 * and GetReceiveData starts a background loop that hands each datagram to RecvThreadData.
 * RecvThreadData checks the frame and, on the UI thread, either adds a row to Conlist or fills the
 * settings controls. Choosing a row (dg_MouseUp) broadcasts a read request for that MAC, and
 * Button_Click_1 packs the controls into a 201-byte frame with RetuenAllData and broadcasts it.
 * RecvThreadData, WriteAllData and RetuenAllData all use the same field offsets, so a layout
 * change must be made in all three. Each chunk a TCP client sends is turned into hex text and
 * answered with the string that DataXml.WriteData returns.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace NetworkSettings
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Window_Loaded binds this to the host's chosen IPv4 address on port 8899.
        /// APPAcceptCallBack re-arms accepts on it after each connection.
        /// </summary>
        private TcpListener APPlistener;
        /// <summary>
        /// Address and port are kept as text. Window_Loaded fills IpHePort with the chosen host
        /// address and "8899", but only Ip is parsed back when the listener is built.
        /// </summary>
        public struct IpAndPort
        {
            public string Ip;//ip地址
            public string Port;//端口号
        }

        public IpAndPort IpHePort;//服务器ip和端口号

        /// <summary>
        /// A single UDP socket with broadcast enabled. It sends every request to port 30001 and,
        /// inside the GetReceiveData thread, receives the replies.
        /// </summary>
        Socket soc = null;
        public IPEndPoint iep2;//定义服务器地址信息
        public Socket sock;

        /// <summary>
        /// 当前主界面控制数据1
        /// </summary>
        public bool isone1 = true;
        /// <summary>
        /// 当前主界面控制数据2
        /// </summary>
        public bool isone2 = true;

        /// <summary>
        /// 设备MAC地址
        /// </summary>
        public byte[] Mac = new byte[6];
        string updateMac = "";

        /// <summary>
        /// Handler for the TCP side: GetReceData passes each received chunk to its WriteData and
        /// sends the returned text back to that client.
        /// </summary>
        DataXml da = new DataXml();

        public MainWindow()
        {
            InitializeComponent();

            // The socket is made in the constructor, so it exists even when Window_Loaded fails to
            // start the TCP listener.
            soc = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Without the Broadcast option, SendTo with IPAddress.Broadcast fails with a socket
            // error.
            soc.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string ip = string.Empty;
                //获取主机IP地址
                foreach (IPAddress _IPAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    // Each IPv4 entry overwrites ip, so the last IPv4 address in the host's list
                    // is the one bound. If there is none, ip stays empty and IPAddress.Parse
                    // throws into the catch below.
                    if (_IPAddress.AddressFamily.ToString() == "InterNetwork")
                    {
                        ip = _IPAddress.ToString();
                    }
                }

                // Only Ip is read back from this struct. The listener's port is the literal 8899
                // below, so changing Port alone does not move the listener.
                IpHePort = new IpAndPort { Ip = ip, Port = "8899" };//作为服务器需绑定的ip地址与监听的端口号

                //绑定服务器网络设备地址信息（此处为TCplistener做准备）
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Parse(IpHePort.Ip), 8899);
                // 初始化本地监听终端
                APPlistener = new TcpListener(localEndPoint);

                //启动连接终端
                APPlistener.Start();


                //启动异步连接服务，为下一个TCP客户端连接做准备
                System.AsyncCallback CliCallBack = new AsyncCallback(APPAcceptCallBack);
                // The listener is passed as async state, but APPAcceptCallBack ends the accept
                // through the APPlistener field.
                APPlistener.BeginAcceptSocket(CliCallBack, APPlistener);

                //实例化服务器网络设备地址信息（此处为连接Tcp客户端做准备）
                iep2 = new IPEndPoint(IPAddress.Any, 8899); 


            }
            catch (Exception ee)
            {
                // Any startup failure, such as no IPv4 address or port 8899 already in use, is
                // shown here. The window then stays open with only the UDP side working.
                MessageBox.Show("TCP服务器启动失败"+ee.ToString());
            }
        }


        /// <summary>
        /// Search: broadcasts the fixed request frame to port 30001, then starts a receive loop
        /// that rebuilds the device list from the replies.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A fixed 17-byte frame. Byte 9 is 1 here, while dg_MouseUp sends the same prefix with
            // byte 9 set to 2 plus a MAC.
            byte[] Instruction = new byte[] { 0x3A, 0XFF, 0XFF, 0XFF, 0XFF, 0X05, 0x45, 0X00, 0X07, 0X01, 0XFF, 0XFF, 0XFF, 0XFF, 0XFF, 0XFF, 0X82 };
            // Clearing ItemsSource empties the grid at once. GetReceiveData clears Conlist itself,
            // and RecvThreadData rebinds the list as replies arrive.
            dg.ItemsSource = null;
            soc.SendTo(Instruction, new IPEndPoint(IPAddress.Broadcast, 30001));

            // The loop runs on a background thread, so this handler returns right away.
            GetReceiveData();
        }

        /// <summary>
        /// 异步解析数据
        /// </summary>
        /// <param name="obj"></param>
        void RecvThreadData(object obj)
        {
            // obj is the ReceData filled by GetReceiveData, and Data has already been trimmed to
            // Recv bytes.
            ReceData rData = (ReceData)obj;
            int recv = rData.Recv;
            Byte[] data = rData.Data;
            string ipaddress = rData.Ipaddress;
            // strdata holds every byte except the last, each as two hex digits. GetCheckSum sums
            // these and the result is compared with the final byte, so a frame passes only if its
            // last byte equals the low byte of the sum of all bytes before it.
            string[] strdata = new string[recv - 1];
            string stringData = "";
            if (recv > 0)
            {
                for (int i = 0; i < recv; i++)
                {
                    // stringData receives all recv bytes, checksum included, as uppercase hex.
                    // Below, it is only tested for being non-empty.
                    stringData += data[i].ToString("X2") ;

                    if (i != recv - 1)
                    {
                        strdata[i] = data[i].ToString("X2");
                    }
                }
                stringData = stringData.Replace(" ", "");
                // Invoke is synchronous, so the receive thread waits here until the UI work is
                // done. The shared ReceData is therefore not refilled while this delegate reads
                // it, and any dialog opened below holds up reception until it closes.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    //解析数据
                    if (stringData != "" && stringData != null && recv >= 10 && data.Length >= recv)
                    {
                        //收到的数据为标准搜索数据
                        if (recv >= 32 && data[0] == 0x2A && data[6] == 0x45 && data[9] == 1 && data[7] == 0X00 && data[recv - 1].ToString("X2") == GetCheckSum(strdata))
                        {
                            // Search reply (byte 9 equal to 1, at least 32 bytes): bytes 10–15 are
                            // the MAC, 16–31 the name, and the 8 bytes ending two places before
                            // the checksum hold the version text.
                            byte[] DeviceName = new byte[16];
                            for (int i = 0; i < 16; i++)
                            {
                                DeviceName[i] = data[i + 16];
                            }
                            string Mac = "";
                            for (int i = 10; i < 16; i++)
                            {
                                // The MAC is also copied into the Mac field, so that field holds
                                // the MAC of the last search reply parsed. The local Mac string,
                                // 12 hex digits, is the key for the list.
                                this.Mac[i - 10] = data[i];
                                Mac += strdata[i];
                            }
                            byte[] Banben = new byte[8];
                            for (int i = 0; i < 8; i++)
                            {
                                // Example: for a 40-byte reply this copies bytes 30 through 37,
                                // leaving byte 38 and the checksum at byte 39 out.
                                Banben[i] = data[recv - 10 + i];
                            }
                            ConnectionList cl = new ConnectionList();
                            // Ipaddress comes from EndPoint.ToString() as "address:port";
                            // splitting on ':' keeps the address part.
                            cl.Ip = ipaddress.Split(':')[0];
                            // Nulls are removed, so a name shorter than 16 bytes shows without its
                            // zero padding.
                            cl.Name = Encoding.ASCII.GetString(DeviceName).Replace("\0", "");
                            cl.Mac = Mac;
                            cl.Banben = Encoding.ASCII.GetString(Banben).Replace("\0", "");
                            // The MAC is the key. A reply from a MAC already listed replaces that
                            // row in place, and the return leaves the whole delegate, so the read
                            // and status checks below are skipped for that datagram.
                            for (int i = 0; i < Conlist.Count; i++)
                            {
                                if (Conlist[i].Mac == Mac)
                                {
                                    Conlist[i] = cl;
                                    dg.ItemsSource = Conlist;

                                    return;
                                }
                            }
                            Conlist.Add(cl);
                            // Setting ItemsSource to null first makes the grid re-read the list. A
                            // plain List raises no change events, so assigning the same instance
                            // again would not show the new row.
                            dg.ItemsSource = null;
                            dg.ItemsSource = Conlist;
                        }

                        //收到的数据为标准读取数据
                        if (recv >= 194 && data[0] == 0x2A && data[6] == 0x45 && data[9] == 2 && data[7] == 0X00 && data[recv - 1].ToString("X2") == GetCheckSum(strdata))
                        {
                            // Read reply (byte 9 equal to 2, at least 194 bytes): fills every
                            // settings control from fixed offsets. RetuenAllData writes the same
                            // offsets back, and WriteAllData repeats this mapping for a loaded
                            // file.
                            tb_Name.Text = BytesToStr(data, 16, 158, 2);//设备名称
                            // The MAC at bytes 10–15 becomes 12 hex digits, the form that the grid
                            // handlers and RetuenAllData parse back two digits at a time.
                            tb_Mac.Text = BytesToStr(data, 6, 10, 1); //MAC地址

                            //分割线

                            if (data[16] ==0)  cbb_IPType.Text = "静态" ;
                            else if (data[16]==1) cbb_IPType.Text = "动态";

                            tb_LocalIP.Text = data[19] + "." + data[20] + "." + data[21] + "." + data[22];
                            tb_Subnetmask.Text = data[23] + "." + data[24] + "." + data[25] + "." + data[26];
                            tb_Gateway.Text = data[27] + "." + data[28] + "." + data[29] + "." + data[30];
                            tb_Adminname.Text = BytesToStr(data, 8, 174, 2);
                            tb_Adminpassword.Text = BytesToStr(data, 8, 182, 2);
                            string networkmode1 = "", networkmode2 = "";

                            if (data[17] ==0)  networkmode1 = "UDP";
                            else if (data[17]==1) networkmode1 = "TCP";

                            if (data[18]==0) networkmode2 = "Client" ;
                            else if (data[18]==1) networkmode2 = "Server" ;

                            cbb_NetworkMode.Text = networkmode1 + networkmode2;

                            // Ports are two bytes, high byte first. For example, bytes 0x22 and
                            // 0xC3 become "22C3", which parses to 8899.
                            tb_LocalPort.Text = Convert.ToUInt32(BytesToStr(data, 2, 31, 1), 16).ToString();//本地端口




                            // The target is 40 bytes read as text with nulls dropped, not four
                            // numeric bytes like the other addresses.
                            tb_TargetIP.Text = BytesToStr(data, 40, 37, 2); //目标IP
                            tb_TargetPort.Text = Convert.ToUInt32(BytesToStr(data, 2, 77, 1), 16).ToString();//目标端口
                            tb_DNS.Text = data[33] + "." + data[34] + "." + data[35] + "." + data[36];

                          



                            // Byte 85 sets how the 32-byte content at offset 86 is shown: 0 as
                            // text, 1 as hex digits. Any other value leaves the box unchanged.
                            if (data[85] == 0)
                            {
                                tb_RegistrationPackageContent.Text = BytesToStr(data, 32, 86, 2);
                            }
                            else if (data[85] == 1)
                            {
                                tb_RegistrationPackageContent.Text = BytesToStr(data, 32, 86, 1);
                            }

                            // Same rule for the heartbeat content at offset 122, chosen by byte
                            // 121.
                            if (data[121] == 0)
                            {
                                tb_HeartbeatContent.Text = BytesToStr(data, 32, 122, 2);
                            }
                            else if (data[121] == 1)
                            {
                                tb_HeartbeatContent.Text = BytesToStr(data, 32, 122, 1);
                            }

                            // The three times are two-byte big-endian values, decoded the same way
                            // as the ports.
                            tb_HeartbeatTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 119, 1), 16).ToString();
                            tb_TimingTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 154, 1), 16).ToString();
                            tb_TimeoutTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 156, 1), 16).ToString();


                            // RF channel and power are shown as the decimal value of the byte.
                            cbb_RFChannel.Text = data[190].ToString();

                            cbb_RFPowerLevel.Text = data[191].ToString();

                            tb_IntervalTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 192, 1), 16).ToString();


                            // Maps an index byte to text, and an unknown value clears the combo
                            // text. RetuenAllData writes SelectedIndex back, so the combo items
                            // must be in the same order as these cases.
                            switch (data[79])
                            {
                                case 0x00:
                                    cbb_BaudRate.Text = "1200";
                                    break;
                                case 0x01:
                                    cbb_BaudRate.Text = "2400";
                                    break;
                                case 0x02:
                                    cbb_BaudRate.Text = "4800";
                                    break;
                                case 0x03:
                                    cbb_BaudRate.Text = "9600";
                                    break;
                                case 0x04:
                                    cbb_BaudRate.Text = "19200";
                                    break;
                                case 0x05:
                                    cbb_BaudRate.Text = "38400";
                                    break;
                                case 0x06:
                                    cbb_BaudRate.Text = "57600";
                                    break;
                                case 0x07:
                                    cbb_BaudRate.Text = "115200";
                                    break;
                                default:
                                    cbb_BaudRate.Text = "";
                                    break;
                            }

                            switch (data[80])
                            {
                                case 0x00:
                                    cbb_Checkout.Text = "无校验";
                                    break;
                                case 0x01:
                                    cbb_Checkout.Text = "奇校验";
                                    break;
                                case 0x02:
                                    cbb_Checkout.Text = "偶校验";
                                    break;
                                default:
                                    cbb_Checkout.Text ="" ;
                                    break;
                            }

                            // Data bits are stored as the count itself (5–9), not as an index.
                            // RetuenAllData reads the count back from the first character of the
                            // text, so "8位" gives 8.
                            switch (data[81])
                            {
                                case 0x05:
                                    cbb_Data.Text = "5位";
                                    break;
                                case 0x06:
                                    cbb_Data.Text = "6位";
                                    break;
                                case 0x07:
                                    cbb_Data.Text = "7位";
                                    break;
                                case 0x08:
                                    cbb_Data.Text = "8位";
                                    break;
                                case 0x09:
                                    cbb_Data.Text = "9位";
                                    break;
                                default:
                                    cbb_Data.Text ="";
                                    break;

                            }

                            // Stop bits are also stored as the count, 1 or 2, and read back from
                            // the first character of the text.
                            switch (data[82])
                            {
                                case 0x01:
                                    cbb_Stop.Text = "1位";
                                    break;
                                case 0x02:
                                    cbb_Stop.Text = "2位";
                                    break;
                                default:
                                    cbb_Stop.Text ="" ;
                                    break;
                            }

                            switch (data[83])
                            {
                                case 0x00:
                                    cbb_RegistrationPackageType.Text = "关闭";
                                    break;
                                case 0x01:
                                    cbb_RegistrationPackageType.Text = "MAC注册包";
                                    break;
                                case 0x02:
                                    cbb_RegistrationPackageType.Text = "自定义注册包";
                                    break;
                                default:
                                    cbb_RegistrationPackageType.Text ="" ;
                                    break;
                            }

                            switch (data[84])
                            {
                                case 0x00:
                                    cbb_RegistrationPackageLocation.Text = "连接时发送";
                                    break;
                                case 0x01:
                                    cbb_RegistrationPackageLocation.Text = "数据携带";
                                    break;
                                default:
                                    cbb_RegistrationPackageLocation.Text = "";
                                    break;
                            }

                            // Byte 85 is read again here for the format combo; the content box
                            // above was already filled according to it.
                            switch (data[85])
                            {
                                case 0x00:
                                    cbb_RegistrationPackageFormat.Text = "ASCII码";
                                    break;
                                case 0x01:
                                    cbb_RegistrationPackageFormat.Text = "HEX";
                                    break;
                                default:
                                    cbb_RegistrationPackageFormat.Text = "";
                                    break;
                            }

                            switch (data[118])
                            {
                                case 0x00:
                                    cbb_HeartbeatType.Text = "关闭";
                                    break;
                                case 0x01:
                                    cbb_HeartbeatType.Text = "串口";
                                    break;
                                case 0x02:
                                    cbb_HeartbeatType.Text = "网络";
                                    break;
                                default:
                                    cbb_HeartbeatType.Text = "";
                                    break;
                            }

                            switch (data[121])
                            {
                                case 0x00:
                                    cbb_HeartbeatContentFormat.Text = "ASCII码";
                                    break;
                                case 0x01:
                                    cbb_HeartbeatContentFormat.Text = "HEX";
                                    break;
                                default:
                                    cbb_HeartbeatContentFormat.Text = "";
                                    break;
                            }

                        }
                        //收到的主动查询设备状态数据（表示设备处于正常连接状态）

                        if (data[0] == 0x2A && data[6] == 0x65 && data[9] == 1 && data[7] == 0X00 && data[recv - 1].ToString("X2") == GetCheckSum(strdata))
                        {
                            // Status frames (byte 6 equal to 0x65) open a modal Window1 owned by
                            // this window, centred on it.
                            Window1 win = new Window1();
                            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            win.Owner = this;
                            win.ShowDialog();
                        }
                        //收到的主动修改WIFI设备状态数据（表示设备处于修改WIFI参数）
                        if (data[0] == 0x2A && data[6] == 0x65 && data[9] == 2 && data[7] == 0X00 && data[recv - 1].ToString("X2") == GetCheckSum(strdata))
                        {
                            // Same modal dialog, for byte 9 equal to 2.
                            Window1 win = new Window1();
                            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            win.Owner = this;
                            win.ShowDialog();
                        }

                    }
                }));
                //解析数据完成
            }
        }

        
     

        #region 组队服务器连接设置

        /// <summary>
        /// Runs on a thread-pool thread for each accepted client: wraps the socket in
        /// APPConnectList and starts its first receive. The finally block arms the next accept
        /// whether or not this one succeeded.
        /// </summary>
        private void APPAcceptCallBack(IAsyncResult iaResult)
        {
           
            try
            {
                Socket cliSocket = APPlistener.EndAcceptSocket(iaResult);//获取新的客户连接的Socket
                APPConnectList friend = new APPConnectList(cliSocket);//实例化新客户的相关类
                friend.ClearBuffer();

                AsyncCallback ReceiveCall = new AsyncCallback(APPReceiveCallback); //实例化一个异步回调方法
                // friend travels as the async state, which is how APPReceiveCallback finds this
                // client's socket and buffer. Each client has its own APPConnectList and buffer.
                friend.socket.BeginReceive(friend.Rcvbuffer, 0, friend.Rcvbuffer.Length, SocketFlags.None, ReceiveCall, friend);  

            }
            catch (Exception eeee)
            {
            }
            finally
            {
                //反复调用,相当于一直在监听
                AsyncCallback CliCallBack = new AsyncCallback(APPAcceptCallBack);
                APPlistener.BeginAcceptSocket(CliCallBack, APPlistener);
            }
        }

        /// <summary>
        /// 接受信息回调方法
        /// </summary>
        /// <param name="ar"></param>
        private void APPReceiveCallback(IAsyncResult ar)
        {
            // Each callback belongs to one client. Receives for that client are chained, so only
            // one is outstanding at a time.
            APPConnectList friend = (APPConnectList)ar.AsyncState;
            try
            {
                int count = friend.socket.EndReceive(ar);//接受的有效字节数
                // A count of 0 means the peer closed the connection. No new receive is started,
                // and the client socket is closed.
                if (count != 0)
                {
                    string ss = "";
                    // Only the count bytes just received are encoded, two uppercase hex digits
                    // each; for example, bytes 0x01 and 0xAB give "01AB".
                    for (int i = 0; i < count; i++)
                    {
                        ss += friend.Rcvbuffer[i].ToString("X2");
                    }
                    ss = ss.Replace(" ", "");

                    // The reply is started before the next receive is armed. The send is
                    // asynchronous, so this call does not wait for it to finish.
                    GetReceData(ss, friend);


                   
                    //清空Buffer，准备下一次连接，这是服务器多人通信的关键
                    friend.ClearBuffer();
                    AsyncCallback ReceiveCall = new AsyncCallback(APPReceiveCallback);
                    // Re-arming here keeps reading this client. Without it, no further data from
                    // this connection would be handled.
                    friend.socket.BeginReceive(friend.Rcvbuffer, 0, friend.Rcvbuffer.Length, SocketFlags.None, ReceiveCall, friend);
                }
                else friend.Dispose();
            }
            catch (Exception ee)
            {
                // Any error, including one thrown from GetReceData, disposes this client, and no
                // further receive is started for it.
                friend.Dispose();
                
            }
        }

        /// <summary>
        /// 异步发送回调方法
        /// </summary>
        /// <param name="ar"></param>
        private void APPSendCallback(IAsyncResult ar)
        {
            // EndSend completes the send started in APPSendData. Errors are caught here and not
            // reported.
            APPConnectList friend = (APPConnectList)ar.AsyncState;
            try
            {
                friend.socket.EndSend(ar);

            }
            catch (Exception ex) {
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="str"></param>
        private void APPSendData(APPConnectList frd, string str)
        {
            try
            {
                AsyncCallback SendCall = new AsyncCallback(APPSendCallback);
                // The reply text is sent as UTF-8 bytes, not hex-decoded, unlike the hex text that
                // the receive side builds.
                byte[] buffer = Encoding.UTF8.GetBytes(str );
                //服务器向客户端发送完信息以后，查看是否已经全部发送完成（也可执行相关的操作）
                frd.socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, SendCall, frd);
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Called on the I/O thread for each received chunk. da.WriteData gets the chunk as hex
        /// text, and the string it returns is what the client receives.
        /// </summary>
        private void GetReceData(string data, APPConnectList frd)
        {
            APPSendData(frd, da.WriteData(data));//保存收到的数据，并回复保存结果
        }

        #endregion

        /// <summary>
        /// Adds hex byte strings and returns the last two hex digits in upper case, that is, the
        /// low byte of the sum. For example, "3A", "FF", "07" sum to 0x140, and "140" gives "40".
        /// </summary>
        public string GetCheckSum(string[] bs)
        {
            int NumY = 0;
            for (int i = 0; i < bs.Length; i++)
            {
                NumY += Convert.ToInt32(bs[i], 16);
            }
            string LiuNumString = Convert.ToString(NumY, 16);
            return LiuNumString.Substring(LiuNumString.Length - 2).ToUpper();
        }



        /// <summary>
        /// Clicking a row broadcasts a read request for that row's MAC. The reply is handled by the
        /// read branch of RecvThreadData through the receive loop in GetReceiveData.
        /// </summary>
        private void dg_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MAC = "";
            // With no row selected, the cast gives null and the exception ends the handler without
            // a message.
            try {
                MAC = (dg.SelectedItem as ConnectionList).Mac;
            }
            catch
            {
                return;
            }
            byte[] Mac = new byte[6];

            for (int i = 0; i < 6; i++)
            {
                // Turns the 12 hex digits back into six bytes; for example, "A1" at the start
                // becomes 0xA1 in Mac[0].
                Mac[i] = (byte)Convert.ToUInt32(MAC.Substring(i * 2, 2), 16);
            }

            // Same prefix as the search frame, with byte 9 set to 2 and the target MAC in bytes
            // 10–15: 16 bytes before the checksum.
            byte[] data = new byte[] { 0x3A, 0XFF, 0XFF, 0XFF, 0XFF, 0X05, 0x45, 0X00, 0X07, 0X02, Mac[0], Mac[1], Mac[2], Mac[3], Mac[4], Mac[5] };

            int NumY = 0;
            for (int i = 0; i < data.Length; i++)
            {
                NumY += data[i];
            }

            // The low byte of the sum is taken through its hex text: a sum of 0x5A3 becomes "5a3",
            // then "A3", then 0xA3, which is appended as byte 16.
            string LiuNumString = Convert.ToString(NumY, 16);
            byte[] data1 = new byte[data.Length+1];
            data.CopyTo(data1, 0);
            data1[data.Length] = (byte)Convert.ToUInt32(LiuNumString.Substring(LiuNumString.Length - 2).ToUpper(), 16);


            // Sent by broadcast rather than to the row's IP; the frame carries the MAC instead.
            soc.SendTo(data1, new IPEndPoint(IPAddress.Broadcast, 30001));
        }

        /// <summary>
        /// Rows found by the current search, one per MAC. Bound to dg, cleared by GetReceiveData,
        /// and counted or exported by the last two buttons.
        /// </summary>
        List<ConnectionList> Conlist = new List<ConnectionList>();

        /// <summary>
        /// 创建一个线程去得到数据
        /// </summary>
        void GetReceiveData()
        {
            // Cleared on the calling UI thread before the loop starts, so the grid shows only
            // replies to this search.
            Conlist.Clear();
            // One ReceData is reused for every datagram. RecvThreadData finishes, through its
            // synchronous Invoke, before the next ReceiveFrom overwrites it.
            ReceData myRecvData = new ReceData();
            Thread th = new Thread(
            () =>
            {
                // count grows by 100 each pass with a 100 ms sleep, so the loop ends after at most
                // 100 passes. Time spent waiting inside ReceiveFrom is not counted.
                int outtime = 10000;
                int count = 0;
                while ( count< outtime)
                {
                    if ( soc.Available<0)
                    {
                        count += 100;
                        Thread.Sleep(100);
                    }
                    // A new buffer is made each pass, so the array handed to RecvThreadData is
                    // never refilled later.
                    Byte[] receiveBytes = new Byte[1024];
                
                    // ReceiveFrom replaces end with the sender's endpoint; the starting value only
                    // has to be an IPv4 endpoint.
                    IPEndPoint iep = new IPEndPoint(IPAddress.Any, 8899);
                    EndPoint end = iep;

                    int recv = soc.ReceiveFrom(receiveBytes,ref end);
                    if (recv > 0)
                    {
                        // Trimmed to recv, so RecvThreadData's length checks and indexes see only
                        // the bytes received.
                        receiveBytes = receiveBytes.Take(recv).ToArray();
                        myRecvData.Ipaddress = end.ToString();
                        myRecvData.Recv = recv;
                        myRecvData.Data = receiveBytes;  
                        RecvThreadData(myRecvData);
                    }
                    count += 100;
                    Thread.Sleep(100);
                }
            });
            // A background thread, so it does not keep the process alive after the window closes.
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// 字节数组转换成字符串
        /// </summary>
        /// <param name="data">原始数据</param>
        /// <param name="length">转换长度</param>
        /// <param name="beginindex">开始位置</param>
        /// <param name="type">类型1X2 2字符串</param>
        /// <returns>字符串</returns>
        private string BytesToStr(byte[] data,int length,int beginindex,int type)
        {
            string Str = "";
            // Copies length bytes starting at beginindex. Reading past the end of data throws
            // IndexOutOfRangeException, which the caller's catch must handle.
            byte[] MACByte = new byte[length];
            for (int i = 0; i < length; i++)
            {
                MACByte[i] = data[i + beginindex];
            }
            // type 1 gives two uppercase hex digits per byte (0x0A, 0xFF gives "0AFF"). Any other
            // value decodes the bytes as ASCII and drops nulls, so zero padding in fixed-size
            // fields disappears.
            if (type ==1)
            {
                for (int i = 0; i < length; i++)
                {
                    Str += MACByte[i].ToString("X2");
                }
            }
            else
            {
                Str = Encoding.ASCII.GetString(MACByte).Replace("\0", "");
            }
            return Str;
        }


        /// <summary>
        /// 修改配置按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The outer try catches parse errors from RetuenAllData, such as an empty or malformed
            // address box, and reports a general failure; nothing is sent then.
            try
            {
                MessageBoxResult result = MessageBox.Show("是否确定修改为当前配置？", "修改提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    byte[] AgainMac = new byte[6];//需要修改的Mac值
                    try
                    {
                        // The target MAC comes from the selected grid row, not from tb_Mac. tb_Mac
                        // is written into bytes 194–199 of the frame.
                        string MAC = (dg.SelectedItem as ConnectionList).Mac;
                       

                        for (int i = 0; i < 6; i++)
                        {
                            AgainMac[i] = (byte)Convert.ToUInt32(MAC.Substring(i * 2, 2), 16);
                        }
                    }
                    catch
                    {
                        MessageBox.Show("未选中任何模块！");
                        return;
                    }

                   

                    // Builds the full 201-byte frame from the controls; any bad field throws
                    // before the send below.
                    byte[] AllData = RetuenAllData(AgainMac);

                    soc.SendTo(AllData, new IPEndPoint(IPAddress.Broadcast, 30001));
                    
                }
            }
            catch
            {
                MessageBox.Show("修改失败，请检查数据是否正常或配置是否正确后重试！");
            }
        }

        /// <summary>
        /// 恢复默认参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Returns unless the user confirms.
            MessageBoxResult result = MessageBox.Show("是否确定恢复至默认配置？", "警告", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {

            }
            else
                return;


            string MAC = "";
            try
            {
                MAC = (dg.SelectedItem as ConnectionList).Mac;
            }
            catch
            {
                MessageBox.Show("未选中任何模块！");
                
                return;
            }
            byte[] Mac = new byte[6];

            for (int i = 0; i < 6; i++)
            {
                Mac[i] = (byte)Convert.ToUInt32(MAC.Substring(i * 2, 2), 16);
            }

            // 17 bytes: the prefix, 0x65 at byte 6, 0x08 at byte 8, 2 at byte 9, the MAC, and a
            // final 0xAA. The checksum makes it 18 bytes.
            byte[] data = new byte[] { 0x3A, 0XFF, 0XFF, 0XFF, 0XFF, 0X05, 0X65,0X00, 0X08, 0x02, Mac[0], Mac[1], Mac[2], Mac[3], Mac[4], Mac[5] ,0xAA};

            int NumY = 0;
            for (int i = 0; i < data.Length; i++)
            {
                NumY += data[i];
            }
            // Same low-byte step as dg_MouseUp: the last two hex digits of the sum, parsed back to
            // a number and stored as byte 17.
            string LiuNumString = Convert.ToString(NumY, 16).Substring(Convert.ToString(NumY, 16).Length - 2).ToUpper();
            int LiuNum = Convert.ToInt32(LiuNumString, 16);
            byte[] data1 = new byte[18];
            Buffer.BlockCopy(data, 0, data1, 0, 17);
            data1[17] = (byte)LiuNum;

            soc.SendTo(data1, new IPEndPoint(IPAddress.Broadcast, 30001));

        }

        /// <summary>
        /// 根据需求中的数据类型和长度，同读到的数据变换成一列数据，返回值为数据变换成的数组
        /// </summary>
        /// <param name="bynowmac">目标MAC</param>
        /// <returns>数据变换成的数组</returns>
        private byte[] RetuenAllData(byte[] bynowmac)
        {
            // 201 bytes: 10 header bytes, target MAC at 10–15, settings at 16–193, tb_Mac at
            // 194–199, and at 200 a checksum over bytes 0–199.
            byte[] AllData = new byte[201];
            byte[] Data = new byte[]{ 0x3A, 0XFF, 0XFF, 0XFF, 0XFF, 0X05, 0x65, 0X00, 0XBF, 0X01 };
            Buffer.BlockCopy(Data, 0, AllData, 0, 10);//(源数组，从哪个下标开始拷贝，目标数组，第几个位置，需要拷贝的长度)
            // bynowmac must hold at least 6 bytes; both callers pass the MAC parsed from the
            // selected row.
            Buffer.BlockCopy(bynowmac, 0, AllData, 10, 6);


            /// *** 地址16
            if (cbb_IPType.Text == "静态")//静态
                AllData[16] = 0; 
            else//动态
                AllData[16] = 1;

            // For IP type above, any text other than 静态 writes 1. Here, a network-mode text not in
            // the list leaves bytes 17 and 18 at zero, the same as "UDPClient".
            switch (cbb_NetworkMode.Text)
            {
                case "TCPServer":
                    AllData[17] = 1;
                    AllData[18] = 1;
                    break;
                case "TCPClient":
                    AllData[17] = 1;
                    AllData[18] = 0;
                    break;
                case "UDPServer":
                    AllData[17] = 0;
                    AllData[18] = 1;
                    break;
                case "UDPClient":
                    AllData[17] = 0;
                    AllData[18] = 0;
                    break;
            }

            // Each address box must hold four dot-separated numbers. int.Parse throws on an empty
            // or non-numeric part, and the unchecked byte cast keeps only the low 8 bits, so 256
            // becomes 0.
            AllData[19] = (byte)(int.Parse(tb_LocalIP.Text.Split('.')[0]));
            AllData[20] = (byte)(int.Parse(tb_LocalIP.Text.Split('.')[1]));
            AllData[21] = (byte)(int.Parse(tb_LocalIP.Text.Split('.')[2]));
            AllData[22] = (byte)(int.Parse(tb_LocalIP.Text.Split('.')[3]));

            AllData[23] = (byte)(int.Parse(tb_Subnetmask.Text.Split('.')[0]));
            AllData[24] = (byte)(int.Parse(tb_Subnetmask.Text.Split('.')[1]));
            AllData[25] = (byte)(int.Parse(tb_Subnetmask.Text.Split('.')[2]));
            AllData[26] = (byte)(int.Parse(tb_Subnetmask.Text.Split('.')[3]));

            AllData[27] = (byte)(int.Parse(tb_Gateway.Text.Split('.')[0]));
            AllData[28] = (byte)(int.Parse(tb_Gateway.Text.Split('.')[1]));
            AllData[29] = (byte)(int.Parse(tb_Gateway.Text.Split('.')[2]));
            AllData[30] = (byte)(int.Parse(tb_Gateway.Text.Split('.')[3]));

            // Writes the port as two bytes, high first, via its hex text. 8899 is "22c3", so 0x22
            // goes to byte 31 and 0xC3 to byte 32; 80 is "50", padded to "0050", giving 0x00 and
            // 0x50.
            string shuju = Convert.ToString(int.Parse(tb_LocalPort.Text), 16);

            
            // Adds leading zeros until there are four digits; a string already four digits long
            // stops the loop.
            for (int i = 0; i < 4; i++)
            {
                if (shuju.Length < 4)
                    shuju = "0" + shuju;
                else
                    break;
            }
            AllData[31] = (byte)Convert.ToInt32(shuju.Substring(0, 2), 16);
            AllData[32] = (byte)Convert.ToInt32(shuju.Substring(2, 2), 16);

           



            AllData[33] = (byte)int.Parse(tb_DNS.Text.Split('.')[0]);
            AllData[34] = (byte)int.Parse(tb_DNS.Text.Split('.')[1]);
            AllData[35] = (byte)int.Parse(tb_DNS.Text.Split('.')[2]);
            AllData[36] = (byte)int.Parse(tb_DNS.Text.Split('.')[3]);

            // The target text is written as Encoding.Default bytes into a 40-byte field. Extra
            // bytes are cut off and the rest is zero-filled.
            byte[] Ip = Encoding.Default.GetBytes(tb_TargetIP.Text);
            for (int i = 0; i < 40; i++)
            {
                if (i < Ip.Count())
                {
                    AllData[37 + i] = Ip[i];
                }
                else
                {
                    AllData[37 + i] = 0x00;
                }
            }

            



            // Target port, encoded the same way as the local port, into bytes 77 and 78.
            string shuju1 = Convert.ToString(int.Parse(tb_TargetPort.Text), 16);
            for (int i = 0; i < 4; i++)
            {
                if (shuju1.Length < 4)
                    shuju1 = "0" + shuju1;
                else
                    break;
            }
            AllData[77] = (byte)Convert.ToInt32(shuju1.Substring(0, 2), 16);
            AllData[78] = (byte)Convert.ToInt32(shuju1.Substring(2, 2), 16);




            // These bytes are the combo boxes' SelectedIndex. With nothing selected the index is
            // -1, which the byte cast turns into 0xFF.
            AllData[79] = (byte)cbb_BaudRate.SelectedIndex;
            AllData[80] = (byte)cbb_Checkout.SelectedIndex;
            // Data and stop bits come from the first character of the text, so "8位" gives 8 and
            // "1位" gives 1.
            AllData[81] = (byte)(int.Parse(cbb_Data.Text.Substring(0,1)));
            AllData[82] = (byte)int.Parse(cbb_Stop.Text.Substring(0, 1));





            


            AllData[83] = (byte)cbb_RegistrationPackageType.SelectedIndex;

            AllData[84] = (byte)cbb_RegistrationPackageLocation.SelectedIndex;

            AllData[85] = (byte)cbb_RegistrationPackageFormat.SelectedIndex;



            // ASCII format: the text's bytes fill the 32-byte field at 86, cut off or zero-padded.
            if (cbb_RegistrationPackageFormat.Text=="ASCII码")
            {
                byte[] RegistrationPackageContent = Encoding.Default.GetBytes(tb_RegistrationPackageContent.Text);
                for (int i = 0; i < 32; i++)
                {
                    if (i < RegistrationPackageContent.Count())
                    {
                        AllData[86 + i] = RegistrationPackageContent[i];
                    }
                    else
                    {
                        AllData[86 + i] = 0x00;
                    }
                }
            }
            else
            {
                // HEX format: each pair of digits becomes one byte. A trailing odd digit is
                // dropped, so "0A1" gives only 0x0A, and non-hex characters throw.
                byte[] RegistrationPackageContent = new byte[tb_RegistrationPackageContent.Text.Length/2];
                for (int i = 0; i < tb_RegistrationPackageContent.Text.Length / 2; i++)
                {
                    RegistrationPackageContent[i] = (byte)Convert.ToUInt32(tb_RegistrationPackageContent.Text.Substring(i * 2, 2), 16);
                }
                for (int i = 0; i < 32; i++)
                {
                    if (i < RegistrationPackageContent.Count())
                    {
                        AllData[86 + i] = RegistrationPackageContent[i];
                    }
                    else
                    {
                        AllData[86 + i] = 0x00;
                    }
                }

            }

            AllData[118] = (byte)cbb_HeartbeatType.SelectedIndex;


            // Heartbeat time as two bytes, high first, into bytes 119 and 120.
            string shuju2 = Convert.ToString(int.Parse(tb_HeartbeatTime.Text), 16);
            for (int i = 0; i < 4; i++)
            {
                if (shuju2.Length < 4)
                    shuju2 = "0" + shuju2;
                else
                    break;
            }
            AllData[119] = (byte)Convert.ToInt32(shuju2.Substring(0, 2), 16);
            AllData[120] = (byte)Convert.ToInt32(shuju2.Substring(2, 2), 16);

            AllData[121] = (byte)cbb_HeartbeatContentFormat.SelectedIndex;

            // Heartbeat content follows the same ASCII or HEX rule into the 32 bytes at 122.
            if (cbb_HeartbeatContentFormat.Text == "ASCII码")
            {
                byte[] HeartbeatContent = Encoding.Default.GetBytes(tb_HeartbeatContent.Text);
                for (int i = 0; i < 32; i++)
                {
                    if (i < HeartbeatContent.Count())
                    {
                        AllData[122 + i] = HeartbeatContent[i];
                    }
                    else
                    {
                        AllData[122 + i] = 0x00;
                    }
                }
            }
            else
            {
                byte[] HeartbeatContent = new byte[tb_HeartbeatContent.Text.Length / 2];
                for (int i = 0; i < tb_HeartbeatContent.Text.Length / 2; i++)
                {
                    HeartbeatContent[i] = (byte)Convert.ToUInt32(tb_HeartbeatContent.Text.Substring(i * 2, 2), 16);
                }
                for (int i = 0; i < 32; i++)
                {
                    if (i < HeartbeatContent.Count())
                    {
                        AllData[122 + i] = HeartbeatContent[i];
                    }
                    else
                    {
                        AllData[122 + i] = 0x00;
                    }
                }
            }


           

            // Timing time into bytes 154–155; timeout time follows into 156–157, both high byte
            // first.
            string shuju3 = Convert.ToString(int.Parse(tb_TimingTime.Text), 16);
            for (int i = 0; i < 4; i++)
            {
                if (shuju3.Length < 4)
                    shuju3 = "0" + shuju3;
                else
                    break;
            }
            AllData[154] = (byte)Convert.ToInt32(shuju3.Substring(0, 2), 16);
            AllData[155] = (byte)Convert.ToInt32(shuju3.Substring(2, 2), 16);


            string shuju4 = Convert.ToString(int.Parse(tb_TimeoutTime.Text), 16);
            for (int i = 0; i < 4; i++)
            {
                if (shuju4.Length < 4)
                    shuju4 = "0" + shuju4;
                else
                    break;
            }
            AllData[156] = (byte)Convert.ToInt32(shuju4.Substring(0, 2), 16);
            AllData[157] = (byte)Convert.ToInt32(shuju4.Substring(2, 2), 16);


            // Device name into 16 bytes at 158, cut off or zero-padded; RecvThreadData reads the
            // same field back as text.
            byte[] Name = Encoding.Default.GetBytes(tb_Name.Text);
            for (int i = 0; i < 16; i++)
            {
                if (i < Name.Count())
                {
                    AllData[158 + i] = Name[i];
                }
                else
                {
                    AllData[158 + i] = 0x00;
                }
            }

            // Admin name into 8 bytes at 174; the password follows into 8 bytes at 182.
            byte[] Adminname = Encoding.Default.GetBytes(tb_Adminname.Text);
            for (int i = 0; i < 8; i++)
            {
                if (i < Adminname.Count())
                {
                    AllData[174 + i] = Adminname[i];
                }
                else
                {
                    AllData[174 + i] = 0x00;
                }
            }
            byte[] Adminpassword = Encoding.Default.GetBytes(tb_Adminpassword.Text);
            for (int i = 0; i < 8; i++)
            {
                if (i < Adminpassword.Count())
                {
                    AllData[182 + i] = Adminpassword[i];
                }
                else
                {
                    AllData[182 + i] = 0x00;
                }
            }

            // RF channel and power are written as SelectedIndex, into bytes 190 and 191.
            AllData[190] =(byte) cbb_RFChannel.SelectedIndex;

            AllData[191] = (byte)cbb_RFPowerLevel.SelectedIndex;


            // Interval time as two bytes, high first, into bytes 192 and 193.
            string shuju5 = Convert.ToString(int.Parse(tb_IntervalTime.Text), 16);
            for (int i = 0; i < 4; i++)
            {
                if (shuju5.Length < 4)
                    shuju5 = "0" + shuju5;
                else
                    break;
            }
            AllData[192] = (byte)Convert.ToInt32(shuju5.Substring(0, 2), 16);
            AllData[193] = (byte)Convert.ToInt32(shuju5.Substring(2, 2), 16);







            // tb_Mac must hold at least 12 hex digits. Its bytes go to 194–199, separate from the
            // target MAC at 10–15.
            byte[] Mac = new byte[6];
            for(int i=0;i<6;i++)
            {
                Mac[i] = (byte)Convert.ToUInt32(tb_Mac.Text.Substring(i * 2, 2), 16);
            }
            Buffer.BlockCopy(Mac, 0, AllData, 194, 6);

            // Hex strings for bytes 0–199 are passed to GetCheckSum, so the sum leaves out byte
            // 200 itself.
            string [] AllData2 = new string[200];
            for (int i = 0; i < 200; i++)
            {
                AllData2[i] = AllData[i].ToString("X2");
            }

            // 累加和校验
            AllData[200] = (byte)Convert.ToInt32(GetCheckSum(AllData2), 16);








            return AllData;
        }

        /// <summary>
        /// Fills the settings controls from a byte image in the read-reply layout, without any
        /// header or checksum checks. Invoke lets it be called from any thread.
        /// </summary>
        private void WriteAllData(byte[] data)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                //解析数据
                tb_Name.Text = BytesToStr(data, 16, 158, 2);//设备名称
                tb_Mac.Text = BytesToStr(data, 6, 10, 1); //MAC地址

                //分割线

                if (data[16] == 0) cbb_IPType.Text = "静态";
                else if (data[16] == 1) cbb_IPType.Text = "动态";

                tb_LocalIP.Text = data[19] + "." + data[20] + "." + data[21] + "." + data[22];
                tb_Subnetmask.Text = data[23] + "." + data[24] + "." + data[25] + "." + data[26];
                tb_Gateway.Text = data[27] + "." + data[28] + "." + data[29] + "." + data[30];
                tb_Adminname.Text = BytesToStr(data, 8, 174, 2);
                tb_Adminpassword.Text = BytesToStr(data, 8, 182, 2);
                string networkmode1 = "", networkmode2 = "";

                if (data[17] == 0) networkmode1 = "UDP";
                else if (data[17] == 1) networkmode1 = "TCP";

                if (data[18] == 0) networkmode2 = "Client";
                else if (data[18] == 1) networkmode2 = "Server";

                cbb_NetworkMode.Text = networkmode1 + networkmode2;

                tb_LocalPort.Text = Convert.ToUInt32(BytesToStr(data, 2, 31, 1), 16).ToString();//本地端口




                tb_TargetIP.Text = BytesToStr(data, 40, 37, 2); //目标IP
                tb_TargetPort.Text = Convert.ToUInt32(BytesToStr(data, 2, 77, 1), 16).ToString();//目标端口
                tb_DNS.Text = data[33] + "." + data[34] + "." + data[35] + "." + data[36];






                // As in RecvThreadData, bytes 85 and 121 decide whether each content box shows
                // text or hex, and other values leave the box unchanged.
                if (data[85] == 0)
                {
                    tb_RegistrationPackageContent.Text = BytesToStr(data, 32, 86, 2);
                }
                else if (data[85] == 1)
                {
                    tb_RegistrationPackageContent.Text = BytesToStr(data, 32, 86, 1);
                }

                if (data[121] == 0)
                {
                    tb_HeartbeatContent.Text = BytesToStr(data, 32, 122, 2);
                }
                else if (data[121] == 1)
                {
                    tb_HeartbeatContent.Text = BytesToStr(data, 32, 122, 1);
                }

                tb_HeartbeatTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 119, 1), 16).ToString();
                tb_TimingTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 154, 1), 16).ToString();
                tb_TimeoutTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 156, 1), 16).ToString();


                cbb_RFChannel.Text = data[190].ToString();

                cbb_RFPowerLevel.Text = data[191].ToString();

                tb_IntervalTime.Text = Convert.ToUInt32(BytesToStr(data, 2, 192, 1), 16).ToString();


                // Same index-to-text tables as RecvThreadData; a change to one must be copied to
                // the other.
                switch (data[79])
                {
                    case 0x00:
                        cbb_BaudRate.Text = "1200";
                        break;
                    case 0x01:
                        cbb_BaudRate.Text = "2400";
                        break;
                    case 0x02:
                        cbb_BaudRate.Text = "4800";
                        break;
                    case 0x03:
                        cbb_BaudRate.Text = "9600";
                        break;
                    case 0x04:
                        cbb_BaudRate.Text = "19200";
                        break;
                    case 0x05:
                        cbb_BaudRate.Text = "38400";
                        break;
                    case 0x06:
                        cbb_BaudRate.Text = "57600";
                        break;
                    case 0x07:
                        cbb_BaudRate.Text = "115200";
                        break;
                    default:
                        cbb_BaudRate.Text = "";
                        break;
                }

                switch (data[80])
                {
                    case 0x00:
                        cbb_Checkout.Text = "无校验";
                        break;
                    case 0x01:
                        cbb_Checkout.Text = "奇校验";
                        break;
                    case 0x02:
                        cbb_Checkout.Text = "偶校验";
                        break;
                    default:
                        cbb_Checkout.Text = "";
                        break;
                }

                switch (data[81])
                {
                    case 0x05:
                        cbb_Data.Text = "5位";
                        break;
                    case 0x06:
                        cbb_Data.Text = "6位";
                        break;
                    case 0x07:
                        cbb_Data.Text = "7位";
                        break;
                    case 0x08:
                        cbb_Data.Text = "8位";
                        break;
                    case 0x09:
                        cbb_Data.Text = "9位";
                        break;
                    default:
                        cbb_Data.Text = "";
                        break;

                }

                switch (data[82])
                {
                    case 0x01:
                        cbb_Stop.Text = "1位";
                        break;
                    case 0x02:
                        cbb_Stop.Text = "2位";
                        break;
                    default:
                        cbb_Stop.Text = "";
                        break;
                }

                switch (data[83])
                {
                    case 0x00:
                        cbb_RegistrationPackageType.Text = "关闭";
                        break;
                    case 0x01:
                        cbb_RegistrationPackageType.Text = "MAC注册包";
                        break;
                    case 0x02:
                        cbb_RegistrationPackageType.Text = "自定义注册包";
                        break;
                    default:
                        cbb_RegistrationPackageType.Text = "";
                        break;
                }

                switch (data[84])
                {
                    case 0x00:
                        cbb_RegistrationPackageLocation.Text = "连接时发送";
                        break;
                    case 0x01:
                        cbb_RegistrationPackageLocation.Text = "数据携带";
                        break;
                    default:
                        cbb_RegistrationPackageLocation.Text = "";
                        break;
                }

                switch (data[85])
                {
                    case 0x00:
                        cbb_RegistrationPackageFormat.Text = "ASCII码";
                        break;
                    case 0x01:
                        cbb_RegistrationPackageFormat.Text = "HEX";
                        break;
                    default:
                        cbb_RegistrationPackageFormat.Text = "";
                        break;
                }

                switch (data[118])
                {
                    case 0x00:
                        cbb_HeartbeatType.Text = "关闭";
                        break;
                    case 0x01:
                        cbb_HeartbeatType.Text = "串口";
                        break;
                    case 0x02:
                        cbb_HeartbeatType.Text = "网络";
                        break;
                    default:
                        cbb_HeartbeatType.Text = "";
                        break;
                }

                switch (data[121])
                {
                    case 0x00:
                        cbb_HeartbeatContentFormat.Text = "ASCII码";
                        break;
                    case 0x01:
                        cbb_HeartbeatContentFormat.Text = "HEX";
                        break;
                    default:
                        cbb_HeartbeatContentFormat.Text = "";
                        break;
                }
            }));
            //解析数据完成
        }



        /// <summary>
        /// isone1 starts true, so the first SelectionChanged only clears it and returns. Every
        /// later change converts the content box between text and hex.
        /// </summary>
        private void cbb_RegistrationPackageFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isone1)
            {
                isone1 = false;
                return;
            }

           
            // Text still holds the choice being left when SelectionChanged fires, so this branch
            // runs when leaving ASCII. The text's bytes become hex digits, so "AB" becomes "4142",
            // and MaxLength 64 allows two digits for each of the 32 bytes.
            if (cbb_RegistrationPackageFormat.Text == "ASCII码")
            {
                tb_RegistrationPackageContent.MaxLength = 64;
                byte[] data = Encoding.Default.GetBytes(tb_RegistrationPackageContent.Text);
                tb_RegistrationPackageContent.Text = BytesToStr(data, data.Count(), 0, 1);

            }
            else
            {
                // Leaving HEX: each digit pair becomes a byte and the bytes are shown as ASCII
                // text, so "4142" gives "AB". MaxLength 32 matches the 32-byte field.
                tb_RegistrationPackageContent.MaxLength = 32;
                byte[] RegistrationPackageContent = new byte[tb_RegistrationPackageContent.Text.Length / 2];
                for (int i = 0; i < tb_RegistrationPackageContent.Text.Length / 2; i++)
                {
                    RegistrationPackageContent[i] = (byte)Convert.ToUInt32(tb_RegistrationPackageContent.Text.Substring(i * 2, 2), 16);
                }
                tb_RegistrationPackageContent.Text = BytesToStr(RegistrationPackageContent, RegistrationPackageContent.Count(), 0, 2);
            }
        }

        /// <summary>
        /// Same conversion for the heartbeat content, using isone2 to skip the first event.
        /// </summary>
        private void cbb_HeartbeatContentFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isone2)
            {
                isone2 = false;
                return;
            }

           

            if (cbb_HeartbeatContentFormat.Text == "ASCII码")
            {
                tb_HeartbeatContent.MaxLength = 64;
                byte[] data = Encoding.Default.GetBytes(tb_HeartbeatContent.Text);
                tb_HeartbeatContent.Text = BytesToStr(data, data.Count(), 0, 1);
            }
            else
            {
                tb_HeartbeatContent.MaxLength = 32;
                byte[] RegistrationPackageContent = new byte[tb_HeartbeatContent.Text.Length / 2];
                for (int i = 0; i < tb_HeartbeatContent.Text.Length / 2; i++)
                {
                    RegistrationPackageContent[i] = (byte)Convert.ToUInt32(tb_HeartbeatContent.Text.Substring(i * 2, 2), 16);
                }
                tb_HeartbeatContent.Text = BytesToStr(RegistrationPackageContent, RegistrationPackageContent.Count(), 0, 2);
            }
        }

        /// <summary>
        /// 保存现有配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            byte[] AgainMac = new byte[6];//需要保存的Mac值
            try
            {
                string MAC = (dg.SelectedItem as ConnectionList).Mac;
                for (int i = 0; i < 6; i++)
                {
                    AgainMac[i] = (byte)Convert.ToUInt32(MAC.Substring(i * 2, 2), 16);
                }
            }
            catch
            {
                MessageBox.Show("未选中任何模块！");

                return;
            }

            byte[] AllData;

            string str = "";
            try
            {
                // The whole 201-byte frame, header and checksum included, is saved as a single
                // line of 402 hex digits.
                AllData = RetuenAllData(AgainMac);
                for (int i = 0; i < AllData.Length; i++)
                {
                    str += AllData[i].ToString("X2");
                }
            }catch
            {
                MessageBox.Show("保存配置时失败，请检查数据是否正确，是否有数据为空！");
                return;
            }


            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.InitialDirectory = "D:\\";//指定路径的起始目录 
            saveFileDialog.FileName = "配置保存";//设置文件名
            saveFileDialog.Filter = "txt文件|*.txt";//设置文件格式
            if (saveFileDialog.ShowDialog() == true)
            {
                // CreateText overwrites a file that already exists at the chosen path.
                using (System.IO.StreamWriter SaveFileText = System.IO.File.CreateText(saveFileDialog.FileName))//创建文件，并将创建的文件流付给SaveFileText；
                {
                    SaveFileText.WriteLine(str);
                    MessageBox.Show("保存成功！");
                }
            }
        }

        /// <summary>
        /// Loads a saved line and shows it: the first line of the chosen file is decoded two hex
        /// digits per byte and passed to WriteAllData. Nothing is sent.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            string str = "";
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();//定义打开文件对话框的一个示例
            openFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            openFileDialog.Title = "请选择要打开的文件";//设置对话框标题
            // With several files chosen, FileName gives only the first.
            openFileDialog.Multiselect = true;  //可否多选
            openFileDialog.Filter = "文本文件|*.txt|所有文件|*.*";//筛选文件也类型
            openFileDialog.FilterIndex = 2;  //对话框第一次打开后显示的类型
            openFileDialog.RestoreDirectory = true;//在关闭对话框之前是否恢复当前目录
            if (openFileDialog.ShowDialog() == true)
            {
                string localFilePath = openFileDialog.FileName; //获取文件路径
                using (System.IO.StreamReader sr = new System.IO.StreamReader(localFilePath, Encoding.Default))
                {
                    // ReadLine returns null for an empty file, and str.Length below then throws
                    // into the catch.
                    str = sr.ReadLine();
                }
            }
            else
                return;


            try
            {
            // A trailing odd digit is dropped. A file saved by Button_Click_3 holds 201 bytes, so
            // every offset WriteAllData reads, up to 193, is present.
            byte[] Data = new byte[str.Length / 2];
            for (int i = 0; i < str.Length / 2; i++)
            {

                Data[i] = (byte)Convert.ToUInt32(str.Substring(i * 2, 2), 16);

            }
            // This handler runs on the UI thread, so the Invoke inside WriteAllData runs at once,
            // and an index past the end of a short file reaches the catch below.
            WriteAllData(Data);
            }catch
            {
                MessageBox.Show("读取配置失败，请检查文件内容是否正确！");
            }
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Counts the rows in Conlist, one for each distinct MAC from the last search.
            MessageBox.Show("设备数量：" + Conlist.Count());
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Maps ConnectionList property names to the column headers; both are passed to
            // ExcelOut together with the rows.
            Dictionary<string, string> Field = new Dictionary<string, string>();
            Field.Add("Mac", "MAC地址(唯一)");
            Field.Add("Ip", "IP地址");
            Field.Add("Name", "设备名称");
            Field.Add("Banben", "版本号");

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "设备列表";//设置文件名
            saveFileDialog.Filter = "Excel文件|*.xls";//设置文件格式
            if (saveFileDialog.ShowDialog() == true)
            {
                new ExcelOut<ConnectionList>().ExportToExcel(Conlist, Field, saveFileDialog.FileName);
                MessageBox.Show("导出成功！");
            }
        }
    }
}
