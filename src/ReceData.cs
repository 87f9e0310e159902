/*
 * Carries one receive result: the sender's address text, the byte buffer and the Recv count, each
 * stored by reference exactly as set.
 */
namespace NetworkSettings
{
    public class ReceData
    {
        private string ipaddress;
        private byte[] data;
        private int recv;
        public string Ipaddress { get { return ipaddress; } set { ipaddress = value; } }
        public byte[] Data { get { return data; } set { data = value; } }
        public int Recv { get { return recv; } set { recv = value; } }
    }
}
