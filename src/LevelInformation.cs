/*
 * Loads one level's settings from a shared XML resource and its progress flags from PlayerPrefs,
 * and exposes both through read-only getters. The constructor reads the XML first because that
 * step stores the level name, and the PlayerPrefs keys are built from that name. When the
 * resource, the matching level node or a field is missing, the affected fields keep their
 * initializers.
 */
using UnityEngine;
using System.Xml;

public class LevelInformation
{
    private string _levelName;
    private string _levelIntro;
    /// <summary>
    /// Kept when the XML has no TargetCount for this level or the resource is missing.
    /// </summary>
    private int _targetCount = 3;
    private string _nextLevelName;
    private ExtraTargetType _extraTargetType;
    private int _extraTargetCount;
    /// <summary>
    /// GetLevelStateFromPrefs overwrites this unless the level name is empty, in which case it
    /// stays true.
    /// </summary>
    private bool _isUnlock = true;
    private bool _hasPass = false;
    private bool _doneExtra = false;

    public enum ExtraTargetType
    {
        NONE,
        DESTROY_BOX_MORE_THAN,
        CORPSE_LESS_THAN,
        GET_HIDING_ITEM
    }

    public LevelInformation(string levelName)
    {
        GetLevelInfoFromXML(levelName);
        GetLevelStateFromPrefs();
    }

    //讀取
    public string Get_levelName()
    {
        return _levelName;
    }

    public string Get_levelIntro()
    {
        return _levelIntro;
    }

    public int Get_targetCount()
    {
        return _targetCount;
    }

    public string Get_nextLevelName()
    {
        return _nextLevelName;
    }

    public ExtraTargetType Get_extraTargetType()
    {
        return _extraTargetType;
    }

    public int Get_extraTarget()
    {
        return _extraTargetCount;
    }

    public bool Get_isUnlock()
    {
        return _isUnlock;
    }

    public bool Get_hasPass()
    {
        return _hasPass;
    }

    public bool Get_doneExtra()
    {
        return _doneExtra;
    }

    private void GetLevelInfoFromXML(string levelName)
    {
        // An empty name logs and returns before _levelName is set. GetLevelStateFromPrefs then
        // also returns early, so every field keeps its initializer.
        if (levelName == string.Empty)
        {
            Debug.Log("Error! Level name is null.");
            return;
        }

        _levelName = levelName;

        string levelInfoPath = "LevelInfo/LevelInformation";
        // A null Unity object converts to false, so a missing resource leaves every field at its
        // default.
        if (!Resources.Load(levelInfoPath))
        {
            return;
        }

        string infoContent = Resources.Load(levelInfoPath).ToString();
        XmlDocument xdLevelInfo = new XmlDocument();
        xdLevelInfo.LoadXml(infoContent);

        // Expects a LevelInformation root whose children are level nodes, each holding field
        // elements such as LevelName, TargetCount and NextLevel.
        XmlNodeList levelInfoNode = xdLevelInfo.SelectSingleNode("LevelInformation").ChildNodes;
        for (int i = 0; i < levelInfoNode.Count; i++)
        {
            XmlNodeList levelFieldNodes = levelInfoNode[i].ChildNodes;
            for (int j = 0; j < levelFieldNodes.Count; j++)
            {
                if (levelFieldNodes[j].Name == "LevelName")
                {
                    // A name that doesn't match ends this node's inner loop, so its later fields
                    // are skipped and the next level node is tried.
                    if (levelFieldNodes[j].InnerText != _levelName)
                    {
                        break;
                    }
                }

                if (levelFieldNodes[j].Name == "LevelIntro")
                {
                    _levelIntro = levelFieldNodes[j].InnerText;
                }

                if (levelFieldNodes[j].Name == "TargetCount")
                {
                    // int.Parse throws on non-numeric text, which aborts the constructor.
                    _targetCount = int.Parse(levelFieldNodes[j].InnerText);
                }

                if (levelFieldNodes[j].Name == "NextLevel")
                {
                    _nextLevelName = levelFieldNodes[j].InnerText;
                }

                if (levelFieldNodes[j].Name == "ExtraTargetType")
                {
                    // Steps through the enum from NONE until its name equals the text. For
                    // "CORPSE_LESS_THAN" that is NONE, then DESTROY_BOX_MORE_THAN, then a match
                    // after two increments. Reaching GET_HIDING_ITEM without a match logs and
                    // falls back to NONE, so this relies on GET_HIDING_ITEM being the last member.
                    _extraTargetType = ExtraTargetType.NONE;
                    while (_extraTargetType.ToString() != levelFieldNodes[j].InnerText)
                    {
                        if(_extraTargetType == ExtraTargetType.GET_HIDING_ITEM)
                        {
                            Debug.Log("Error! Can find " + levelFieldNodes[j].InnerText);
                            _extraTargetType = ExtraTargetType.NONE;
                            break;
                        }
                        else
                        {
                            _extraTargetType++;
                        }
                    }
                }

                if (levelFieldNodes[j].Name == "ExtraTargetCount")
                {
                    _extraTargetCount = int.Parse(levelFieldNodes[j].InnerText);
                    // Reading of this node stops once the count is read, so fields placed after
                    // ExtraTargetCount are ignored.
                    break;
                }
            }
        }     
    }

    private void GetLevelStateFromPrefs()
    {
        if (string.IsNullOrEmpty(_levelName))
        {
            Debug.Log("Can't get level state because level name is null.");
            return;
        }

        // Writing this key makes the first level unlocked even on a fresh save.
        if (_levelName == "S1-1")
        {
            // Keys are the level name with a suffix, e.g. "S1-1IsUnlock". Each flag is stored as
            // an int, and only 1 counts as true.
            PlayerPrefs.SetInt(_levelName + "IsUnlock", 1);
            PlayerPrefs.Save();
        }

        //判斷是否已經解鎖
        if (PlayerPrefs.HasKey(_levelName + "IsUnlock"))
        {
            
            if (PlayerPrefs.GetInt(_levelName + "IsUnlock") == 1) //是
            {
                _isUnlock = true;
            }
            else //否
            {
                // A locked level returns here, so _hasPass and _doneExtra stay false and their
                // keys are never read.
                _isUnlock = false;
                return;
            }
        }
        else
        {
            _isUnlock = false;
            return;
        }

        //判斷是否完成達標
        if (PlayerPrefs.HasKey(_levelName + "HasPass"))
        {
            if (PlayerPrefs.GetInt(_levelName + "HasPass") == 1)
            {
                _hasPass = true;
            }
            else
            {
                _hasPass = false;
            }
        }
        else
        {
            _hasPass = false;
        }

        //判斷是否完成額外任務
        if (PlayerPrefs.HasKey(_levelName + "FinishExtra"))
        {
            if (PlayerPrefs.GetInt(_levelName + "FinishExtra") == 1)
            {
                _doneExtra = true;
            }
            else
            {
                _doneExtra = false;
            }
        }
        else
        {
            _doneExtra = false;
        }

    }

    
}
