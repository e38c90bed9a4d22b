/*
 * Keeps a registry of menu controllers keyed by name and routes open, close and lookup requests to
 * them through static methods on the single instance. Menus come from the inspector list at
 * initialization or from Resources prefabs registered at runtime, and every registered controller
 * starts disabled and inactive. A static record of the last menu opened lets SwitchMenu close it
 * before opening another. A separate debugger panel is destroyed in release builds and otherwise
 * kept inactive until OpenDebugger is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : EL_Singleton<GUIManager> 
{
    public Camera GUICamera;
	public GameObject[] MenuList;
    public GameObject Debugger;

    /// <summary>
    /// Maps a menu name to its controller; name-based calls ignore any name that is not a key here.
    /// </summary>
    private Dictionary<string, EX2D_GUIController> mMenuDict;
    private EX2D_GUIController mDebugger;
    public static bool isPause;

    /// <summary>
    /// Entries that are null, have an empty name or lack an EX2D_GUIController are skipped; two
    /// entries with the same name make Dictionary.Add throw.
    /// </summary>
    protected override void Initialize()
    {
        mMenuDict = new Dictionary<string, EX2D_GUIController>();
        for(int i = 0; i < MenuList.Length; i++)
        {
            if (MenuList[i] == null)
            {
                continue;
            }
            string name = MenuList[i].name;
            EX2D_GUIController ctrl = MenuList[i].GetComponent<EX2D_GUIController>();

            if (name != string.Empty && ctrl != null)
            {
                mMenuDict.Add(name, ctrl);
                ctrl.ControllerEnabled = false;
            }
        }
        currentOpened = string.Empty;
    }
    void Start()
    {
        // Deactivates every registered menu so none is visible until it is opened.
        foreach (EX2D_GUIController it in mMenuDict.Values)
        {
            it.gameObject.SetActiveRecursively(false);
        }

        // In release builds the debugger object is destroyed, so OpenDebugger returns early and
        // CloseDebugger does nothing.
        if (Property.release)
        {
            if (Debugger != null)
            {
                Destroy(Debugger);
                Debugger = null;
            }
        }
        else
        {
            if (mDebugger != null)
            {
                mDebugger.gameObject.SetActiveRecursively(false);
            }

            else 
            {
                mDebugger = Debugger.GetComponent<EX2D_GUIController>();
                mDebugger.gameObject.SetActiveRecursively(false);
            }
        }
    }
	
	/// <summary>
	/// Name of the last menu opened through this class, or empty after a close; Close clears it
	/// even when the closed menu is not the one recorded.
	/// </summary>
	static string currentOpened = null;

	#region standard interface
	public static void Open(string name, string animationName)
	{
        GUIManager _instance = GetInstance();
        if (_instance.mMenuDict.ContainsKey(name) != true)
        {
            return;
        }
		currentOpened = name;
        _instance.mMenuDict[name].Open(animationName);
	}
    /// <summary>
    /// Matches on the exact runtime type, so a subclass of T does not match; only the first match
    /// in dictionary order is opened.
    /// </summary>
    public static void Open<T>(string animationName)
    {
        GUIManager _instance = GetInstance();
        foreach (var item in _instance.mMenuDict)
        {
            if (item.Value.GetType() == typeof(T))
            {
                currentOpened = item.Key;
                item.Value.Open(animationName);
                break;
            }
        }
    }
	public static void Close(string name, string animationName)
	{
        GUIManager _instance = GetInstance();
        if (_instance.mMenuDict.ContainsKey(name) != true)
        {
            return;
        }
		currentOpened = string.Empty;
        _instance.mMenuDict[name].Close(animationName);
	}
    public static void Close<T>(string animationName)
    {
        GUIManager _instance = GetInstance();
        foreach (var item in _instance.mMenuDict)
        {
            if (item.Value.GetType() == typeof(T))
            {
                currentOpened = string.Empty;
                item.Value.Close(animationName);
                break;
            }
        }
    }
    #endregion

    #region extended interface
    public static void SwitchMenu(string toName, string animationName)
    {
        GUIManager _instance = EL_Singleton<GUIManager>.GetInstance();
        if(_instance.mMenuDict.ContainsKey(toName) != true)
        {
            return;
        }

        // Switching to the menu already recorded as open does nothing.
        if (currentOpened.Equals(toName))
        {
            return;
        }

        // The previous menu always closes with the "Default" animation, whatever animation the new
        // one uses.
        if(currentOpened != string.Empty)
        {
            Close(currentOpened, "Default");
        }

        Open(toName, animationName);
    }
    #endregion

    public static EX2D_GUIController GetMenu(string menuName)
	{
        GUIManager _instance = GetInstance();
        if (_instance.mMenuDict.ContainsKey(menuName) != true)
        {
            return null;
        }
        
		return _instance.mMenuDict[menuName];
	}
    /// <summary>
    /// Returns null when no controller has exactly type T.
    /// </summary>
    public static T GetMenu<T>() where T : EX2D_GUIController
    {
        GUIManager _instance = GetInstance();
        foreach (KeyValuePair<string, EX2D_GUIController> item in _instance.mMenuDict)
        {
            if (item.Value.GetType() == typeof(T))
            {
                return item.Value as T;
            }
        }
        return null;
    }

    /// <summary>
    /// The dictionary key is the name argument, not the instantiated object's name, and an
    /// already-registered name is ignored. A failed load or instantiate is caught and logged; a
    /// prefab without a controller stays under the manager but is not registered.
    /// </summary>
    public static void RegisterUIResource(string name, string path)
	{
        GUIManager _instance = GetInstance();
        if (_instance.mMenuDict.ContainsKey(name) != true)
        {
            try
            {
                GameObject _go = Instantiate(Resources.Load(path)) as GameObject;
                _go.transform.localPosition = Vector3.zero;
                _go.transform.localRotation = Quaternion.identity;
                _go.transform.parent = _instance.gameObject.transform;
                _go.layer = LayerMask.NameToLayer("GUI");
                // Strips the suffix Unity appends to instance names.
                _go.name = _go.name.Replace("(Clone)", string.Empty);
                _go.SetActiveRecursively(false);

                EX2D_GUIController _ctrl = _go.GetComponent<EX2D_GUIController>();
                if (_ctrl != null)
                {
                    _ctrl.GUICamera = _instance.GUICamera;
                    _ctrl.ControllerEnabled = false;
                    _instance.mMenuDict.Add(name, _ctrl);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("UI Load Failed : " + e.Message);
            }
        }
	}

    /// <summary>
    /// Destroys the menu's game object and drops its entry; an unknown name does nothing.
    /// </summary>
    public static void UnRegisterUIResource(string name)
    {
        GUIManager _instance = GetInstance();
        if (_instance.mMenuDict.ContainsKey(name) != false)
        {
            EX2D_GUIController ctrl = _instance.mMenuDict[name];
            Destroy(ctrl.gameObject);
            ctrl = null;
            _instance.mMenuDict.Remove(name);
        }
    }

    public static void OpenDebugger()
    {
        GUIManager _instance = GetInstance(); 
        if (_instance.Debugger == null || _instance.mDebugger == null)
        {
            return;
        }
        // Opens only from the Closed state, so calls while it is opening or open are ignored.
        if (_instance.mDebugger.GetState() == EX2D_GUIController.State.Closed)
        {
            _instance.mDebugger.Open("DefaultOpen");
        }
    }

    public static void CloseDebugger()
    {
        GUIManager _instance = GetInstance();
        if (Property.release != true)
        {
            if (_instance.Debugger == null || _instance.mDebugger == null)
            {
                return;
            }
            if (_instance.mDebugger.GetState() == EX2D_GUIController.State.Opened)
            {
                _instance.mDebugger.Close("DefaultClose");
            }
        }
    }
}
