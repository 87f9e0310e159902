/*
 * Reads and writes the text of the first hex element under /AllData/data in configuration.xml in
 * the application folder; each call reloads the file, so nothing is cached between calls.
 */
using System;
using System.Xml;

namespace NetworkSettings
{
    /// <summary>
    /// 使用的配置信息
    /// </summary>
    public class DataXml
    {
        public string ReadData()
        {
            string tt = "";

            XmlDocument doc = new XmlDocument();
            // Stops the loader from fetching external resources that the file refers to.
            doc.XmlResolver = null;

            doc.Load(AppDomain.CurrentDomain.BaseDirectory + "/configuration.xml");
            XmlElement root = doc.DocumentElement;
            
            string xp = "/AllData/data";
            XmlElement e = (XmlElement)root.SelectSingleNode(xp);
            // ReadData has no handler, so a missing file, data node or hex element throws an
            // exception to the caller.
            tt = e.GetElementsByTagName("hex").Item(0).InnerText;
            return tt;
        }

        public string WriteData(string tt)
        {

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(AppDomain.CurrentDomain.BaseDirectory + "/configuration.xml");
                XmlElement root = doc.DocumentElement;
                string xp = "/AllData/data";
                XmlElement e = (XmlElement)root.SelectSingleNode(xp);
                e.GetElementsByTagName("hex").Item(0).InnerText = tt;
                doc.Save(AppDomain.CurrentDomain.BaseDirectory + "/configuration.xml");
                return "true";
            }
            catch (Exception e)
            {
                // Any failure, such as a missing element or a failed save, is reported as the
                // string false instead of being thrown.
                return "false";
            }
        }
    }
}
