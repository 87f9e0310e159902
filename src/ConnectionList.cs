/*
 * Plain data holder for one connection with IP, name, MAC and Banben text; each property reads and
 * writes its backing field directly, with no validation.
 */
namespace NetworkSettings
{
    /// <summary>
    /// 连接
    /// </summary>
    public class ConnectionList
    {
        private string ip;
        private string name;
        private string mac;
        private string banben;

        public string Ip { get { return ip; } set { ip = value; } }
        public string Name { get { return name; } set { name = value; } }
        public string Mac { get { return mac; } set { mac = value; } }
        public string Banben { get { return banben; } set { banben = value; } }

    }
}
