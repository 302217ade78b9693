/*
 * Builds random ID-card details for prisoners. The name is a surname from an XML resource plus an
 * X or XX suffix, the charge comes from another XML resource, and the photo is taken from a sprite
 * list. A single instance is reached through GetInstance, which Awake sets and which otherwise
 * falls back to a scene search. SetPrisonerInformation registers a card with the PrisonerIDCard
 * and writes the values into the prisoner's fields and UI elements. Both XML files are loaded and
 * parsed again on every draw.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.UI;

public class RandomInformation : MonoBehaviour
{
    static RandomInformation instance;

    static string _chargePath = "PrisonerInfo/Charge_Base";
    static string _namePath = "PrisonerInfo/Name_Base";

    PrisonerIDCard _prisonerIdCard;
    [SerializeField, Tooltip("囚犯的照片库")]
    Sprite[] _photosBase;

    /// <summary>
    /// Finds the scene's instance lazily when Awake has not set it yet; it returns null if none
    /// exists, which Prisoner.ShowNewPrisoner checks.
    /// </summary>
    public static RandomInformation GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<RandomInformation>();
        }
        return instance;
    }

    /// <summary>
    /// path is a Resources path without extension; the TextAsset's text is parsed with XmlResolver
    /// off, so external entities and DTDs are not fetched.
    /// </summary>
    public static XmlDocument ReadAndLoadXML(string path)
    {
        TextAsset Txt = (TextAsset)Resources.Load(path);
        string s = Txt.ToString();
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.LoadXml(s);
        return xmlDocument;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Collects the content attribute of every child of each element with type LastName under the
    /// root Name element.
    /// </summary>
    string GetRandomName()
    {
        List<string> subNameList = new List<string>();

        XmlDocument xmlDocument = ReadAndLoadXML(_namePath);
        XmlNode names = xmlDocument.SelectSingleNode("Name");
        foreach (XmlNode n in names)
        {
            XmlElement xe = (XmlElement)n;
            if (xe.GetAttribute("type") == "LastName")
            {
                foreach (XmlElement xes in xe)
                {
                    subNameList.Add(xes.GetAttribute("content"));
                }
            }

        }
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        // Count-1.
        string lastName = subNameList[Random.Range(0, subNameList.Count)];
        string allName = string.Empty;

        // Four specific surnames each have a 1% chance (possibility <= 0.01) of returning a fixed
        // full name instead; SetPrisonerName pairs each of these names with a fixed charge.
        if(lastName == "王")
        {
            float possibility = Random.Range(0, 1f);
            if (possibility <= 0.01f)
            {
                allName = "赵一凡";
                return allName;
            }
        }
        else if(lastName == "陈")
        {
            float possibility = Random.Range(0, 1f);
            if (possibility <= 0.01f)
            {
                allName = "孙立群";
                return allName;
            }
        }
        else if (lastName == "温")
        {
            float possibility = Random.Range(0, 1f);
            if (possibility <= 0.01f)
            {
                allName = "周文静";
                return allName;
            }

        }
        else if (lastName == "芮")
        {
            float possibility = Random.Range(0, 1f);
            if (possibility <= 0.01f)
            {
                allName = "吴天乐";
                return allName;
            }
        }

        // Otherwise the surname gets an X or XX suffix with equal chance; for example, Range(0, 2)
        // returning 1 gives the surname plus XX.
        allName = lastName + (Random.Range(0, 2) == 0? "X" : "XX");
        return allName;
    }

    /// <summary>
    /// Follows the same pattern as GetRandomName, collecting the children of ChargeName elements
    /// under the Charge root.
    /// </summary>
    string GetRandomCharge()
    {
        List<string> subChargeList = new List<string>();

        XmlDocument xmlDocument = ReadAndLoadXML(_chargePath);
        XmlNode names = xmlDocument.SelectSingleNode("Charge");
        foreach (XmlNode n in names)
        {
            XmlElement xe = (XmlElement)n;
            if (xe.GetAttribute("type") == "ChargeName")
            {
                foreach (XmlElement xes in xe)
                {
                    subChargeList.Add(xes.GetAttribute("content"));
                }
            }
        }

        return subChargeList[Random.Range(0, subChargeList.Count)];
    }

    /// <summary>
    /// 设置囚犯信息，包括姓名，罪犯名，照片
    /// </summary>
    public void SetPrisonerInformation(Prisoner pri)
    {
        // The ID-card component is searched for once and then cached.
        if(!_prisonerIdCard)
        {
            _prisonerIdCard = FindObjectOfType<PrisonerIDCard>();
        }
        _prisonerIdCard.AddNewCard(pri);
        // A true result means a fixed name was drawn and its charge is already set, so no random
        // charge is drawn; when there is no name text, a random charge is still applied.
        if(!SetPrisonerName(pri))
        {
            SetPrisonerCharge(pri);
        }
        SetPrisonerPhoto(pri);
    }

    /// <summary>
    /// Returns true only for the four fixed names; nothing is drawn when the prisoner has no name
    /// text.
    /// </summary>
    bool SetPrisonerName(Prisoner pri)
    {
        if (pri.prisonerNameText != null)
        {
            pri.prisonerName = GetRandomName();
            pri.prisonerNameText.text = pri.prisonerName;

            if(pri.prisonerName == "赵一凡")
            {
                SetPrisonerCharge(pri, "游戏设计罪");
                return true;
            }
            else if (pri.prisonerName == "孙立群")
            {
                SetPrisonerCharge(pri, "游戏开发罪");
                return true;
            }
            else if (pri.prisonerName == "周文静")
            {
                SetPrisonerCharge(pri, "美术设计罪");
                return true;
            }
            else if (pri.prisonerName == "吴天乐")
            {
                SetPrisonerCharge(pri, "游戏组织罪");
                return true;
            }
        }
       
        return false;
    }
    
    bool SetPrisonerCharge(Prisoner pri)
    {
        return SetPrisonerCharge(pri, GetRandomCharge());
    }

    /// <summary>
    /// Writes the charge only when the prisoner has a charge text, and returns false in every case.
    /// </summary>
    bool SetPrisonerCharge(Prisoner pri, string charge)
    {
        if (pri.prisonerChargeNameText != null)
        {
            pri.prisonerChargeName = charge;
            pri.prisonerChargeNameText.text = pri.prisonerChargeName;
        }
        return false;
    }

    bool SetPrisonerPhoto(Prisoner pri)
    {
        if (pri.prisonerPhoto != null)
        {
            // Picks a photo uniformly from _photosBase.
            pri.prisonerPhoto.sprite = _photosBase[Random.Range(0, _photosBase.Length)];
        }
        return false;
    }
}
