/*
 * Generates display names by joining a random adjective, middle part and last part read from
 * NameBase.xml in StreamingAssets. Each GetRandomName call parses the file again with the XML
 * resolver disabled, and sorts content attributes into three lists by their group's type
 * attribute. It then draws count names, picking every part independently.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class RandomName : MonoBehaviour
{
    public static string loadUrl = Application.streamingAssetsPath + "/NameBase.xml";

    public static XmlDocument ReadAndLoadXML()
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(loadUrl);
        return xmlDocument;
    }

    void Start ()
    {
        
    }

    /// <summary>
    /// Returns exactly count names, or an empty list for 0; duplicates are possible because each
    /// draw is independent.
    /// </summary>
    public static List<string> GetRandomName(int count)
    {
        List<string> nameList = new List<string>();
        List<string> adjList = new List<string>();
        List<string> midList = new List<string>();
        List<string> lastList = new List<string>();

        XmlDocument xmlDocument = ReadAndLoadXML();
        XmlNode names = xmlDocument.SelectSingleNode("Name");
        foreach(XmlNode n in names)
        {
            XmlElement xe = (XmlElement)n;
            // Groups with any other type attribute are ignored.
            if(xe.GetAttribute("type").ToString() == "Adjective")
            {
                foreach(XmlElement xes in xe)
                {
                    adjList.Add(xes.GetAttribute("content").ToString());
                }
            }
            else if(xe.GetAttribute("type").ToString() == "MidName")
            {
                foreach (XmlElement xes in xe)
                {
                    midList.Add(xes.GetAttribute("content").ToString());
                }
            }
            else if (xe.GetAttribute("type").ToString() == "LastName")
            {
                foreach (XmlElement xes in xe)
                {
                    lastList.Add(xes.GetAttribute("content").ToString());
                }
            }
        }

        for (int i = 0; i < count; i++)
        {
            // Example: with lists of 3, 4 and 5 entries there are 60 possible combinations.
            string name = adjList[Random.Range(0, adjList.Count)] + midList[Random.Range(0, midList.Count)] + lastList[Random.Range(0, lastList.Count)];
            nameList.Add(name);
        }
        return nameList;
    }
}
