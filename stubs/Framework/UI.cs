// Stand-in for the framework's UI layer: UIBase/UIWindowBase/UIManager, UI input events, the reusing scroll list and UGUITool.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public delegate void InputEventHandle<T>(T inputEvent);
public delegate void UICallBack(UIWindowBase ui, params object[] objs);
public delegate void UIAnimCallBack(UIWindowBase ui, UICallBack callBack, params object[] objs);

public enum InputUIEventType
{
    PressDown,
    PressUp,
    LongPress,
}

public class InputUIOnClickEvent
{
    public string m_pram;
    // "<UIEventKey of the registering UIBase>.<element name>"
    public string EventKey;
}

public class InputUILongPressEvent
{
    public InputUIEventType m_LongPressType;
}

// Sits on a UI element and holds the click and long-press handlers registered on it (fired by UIManager.FireClick / FireLongPress).
public class UIInputListener : MonoBehaviour
{
    internal class Registration
    {
        public UIBase owner;
        public string eventKey;
        public string parm;
        public InputEventHandle<InputUIOnClickEvent> onClick;
        public InputEventHandle<InputUILongPressEvent> onLongPress;
    }

    private static int s_seq;

    internal readonly List<Registration> m_registrations = new List<Registration>();
    internal int m_seq = ++s_seq;
    internal float m_pressTime;
    internal bool m_longPressFired;

    internal bool Has(bool click)
    {
        foreach (Registration reg in m_registrations)
        {
            if (click ? reg.onClick != null : reg.onLongPress != null)
            {
                return true;
            }
        }
        return false;
    }
}

// Base of every window and item: finds its elements by name and registers their input handlers.
public class UIBase : MonoBehaviour
{
    public string UIEventKey;
    private readonly List<UIBase> m_childList = new List<UIBase>();
    private readonly List<UIInputListener> m_listeners = new List<UIInputListener>();
    private static int s_itemSeq;

    // Makes a UIBase that did not come from UIManager/CreateItem ready; calling it again does nothing more.
    public void Init(int id)
    {
        if (UIEventKey == null)
        {
            UIEventKey = gameObject.name + "_" + id;
        }
    }

    #region lookup

    // The object named `name` in this UIBase's subtree (the root itself included, nested items excluded), or null.
    private GameObject Find(string name)
    {
        if (gameObject.name == name)
        {
            return gameObject;
        }
        return FindIn(transform, name);
    }

    private static GameObject FindIn(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.GetComponent<UIBase>() != null)
            {
                continue;
            }
            if (child.gameObject.name == name)
            {
                return child.gameObject;
            }
            GameObject found = FindIn(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private T Widget<T>(string name) where T : Component
    {
        return Prefabs.GetOrAdd<T>(GetGameObject(name));
    }

    public bool HaveObject(string name)
    {
        return Find(name) != null;
    }

    // The named element; a missing one is made blank under the root (missing art is a blank placeholder).
    public GameObject GetGameObject(string name)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            go = Prefabs.NewObject(name, transform, transform is RectTransform);
        }
        return go;
    }

    public RectTransform GetRectTransform(string name)
    {
        return GetGameObject(name).transform as RectTransform;
    }

    public Text GetText(string name)
    {
        return Widget<Text>(name);
    }

    public Image GetImage(string name)
    {
        return Widget<Image>(name);
    }

    public Button GetButton(string name)
    {
        return Widget<Button>(name);
    }

    public Slider GetSlider(string name)
    {
        return Widget<Slider>(name);
    }

    public ScrollRect GetScrollRect(string name)
    {
        return Widget<ScrollRect>(name);
    }

    public ReusingScrollRect GetReusingScrollRect(string name)
    {
        return Widget<ReusingScrollRect>(name);
    }

    public TextMesh GetTextMesh(string name)
    {
        return Widget<TextMesh>(name);
    }

    #endregion

    #region setters

    public void SetText(string name, string text)
    {
        GetText(name).text = text;
    }

    public void SetMeshText(string name, string text)
    {
        GetTextMesh(name).text = text;
    }

    public void SetSlider(string name, float value)
    {
        GetSlider(name).value = value;
    }

    public void SetInputText(string name, string text)
    {
        Widget<InputField>(name).text = text;
    }

    public void SetActive(string name, bool isShow)
    {
        GetGameObject(name).SetActive(isShow);
    }

    public void SetPosition(string name, float x, float y, float z = 0f)
    {
        GetGameObject(name).transform.localPosition = new Vector3(x, y, z);
    }

    public void SetScale(string name, float x, float y, float z)
    {
        GetGameObject(name).transform.localScale = new Vector3(x, y, z);
    }

    // sizeDelta of this UIBase's own RectTransform.
    public void SetSizeDelta(float w, float h)
    {
        ((RectTransform)transform).sizeDelta = new Vector2(w, h);
    }

    public void SetAnchoredPostion(string name, float x, float y)
    {
        GetRectTransform(name).anchoredPosition = new Vector2(x, y);
    }

    // Enables or disables the element's Button (a disabled Button takes no clicks).
    public void SetEnabeled(string name, bool enable)
    {
        GetButton(name).enabled = enable;
    }

    public void SetButtonInteractable(string name, bool isInteractable)
    {
        GetButton(name).interactable = isInteractable;
    }

    #endregion

    #region input

    private UIInputListener Listener(string name)
    {
        UIInputListener listener = Widget<UIInputListener>(name);
        if (!m_listeners.Contains(listener))
        {
            m_listeners.Add(listener);
        }
        return listener;
    }

    // On a click of the element, callback gets an event with m_pram = parm. The same handler registered again replaces its parm.
    public void AddOnClickListener(string name, InputEventHandle<InputUIOnClickEvent> callback, string parm = null)
    {
        UIInputListener listener = Listener(name);
        foreach (UIInputListener.Registration reg in listener.m_registrations)
        {
            if (reg.owner == this && reg.onClick == callback)
            {
                reg.parm = parm;
                return;
            }
        }
        listener.m_registrations.Add(new UIInputListener.Registration { owner = this, eventKey = UIEventKey + "." + name, parm = parm, onClick = callback });
    }

    // callback gets PressDown on press, PressUp on release and LongPress after a hold of 0.5 s.
    public void AddLongPressListener(string name, InputEventHandle<InputUILongPressEvent> callback)
    {
        Listener(name).m_registrations.Add(new UIInputListener.Registration { owner = this, eventKey = UIEventKey + "." + name, onLongPress = callback });
    }

    // Removes every handler this UIBase registered.
    public void RemoveAllListener()
    {
        foreach (UIInputListener listener in m_listeners)
        {
            listener.m_registrations.RemoveAll(reg => reg.owner == this);
        }
        m_listeners.Clear();
    }

    #endregion

    #region items

    // Makes the item `itemName` (described in Prefabs.txt) under the element `prantName` and returns its UIBase.
    public UIBase CreateItem(string itemName, string prantName, bool isActive = true)
    {
        UIBase item = (UIBase)Prefabs.Make(itemName, GetGameObject(prantName).transform, typeof(UIBase));
        item.UIEventKey = itemName + "_" + (++s_itemSeq);
        m_childList.Add(item);
        item.gameObject.SetActive(isActive);
        return item;
    }

    public void DestroyItem(UIBase item)
    {
        m_childList.Remove(item);
        if (item != null)
        {
            item.CleanItem();
            item.RemoveAllListener();
            Destroy(item.gameObject);
        }
    }

    // Destroys every item this UIBase created.
    public void CleanItem(bool isActive = true)
    {
        foreach (UIBase item in m_childList.ToArray())
        {
            DestroyItem(item);
        }
    }

    // The first item created by this UIBase (or by its items) whose object is named itemName.
    internal UIBase FindItem(string itemName)
    {
        foreach (UIBase item in m_childList)
        {
            UIBase found = item == null ? null : item.gameObject.name == itemName ? item : item.FindItem(itemName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    #endregion
}

// Base of every window (made by UIManager.OpenUIWindow).
public class UIWindowBase : UIBase
{
    public virtual void OnInit()
    {
    }

    public virtual void OnOpen()
    {
    }

    public virtual void OnClose()
    {
    }

    public virtual void OnRefresh()
    {
    }

    // Opening animation (UIManager passes null callbacks); the base one ends at once.
    public virtual IEnumerator EnterAnim(UIAnimCallBack animComplete, UICallBack callBack, params object[] objs)
    {
        yield break;
    }

    // Closing animation (UIManager passes null callbacks); the base one ends at once. The window is destroyed when it ends.
    public virtual IEnumerator ExitAnim(UIAnimCallBack animComplete, UICallBack callBack, params object[] objs)
    {
        yield break;
    }
}

public static class UIManager
{
    public static Camera s_UIcamera;

    private static readonly List<UIWindowBase> s_windows = new List<UIWindowBase>();
    private static readonly List<UIInputListener> s_pressed = new List<UIInputListener>();
    private const float c_longPressTime = 0.5f;

    // Creates window T (object named after the class, with the children of its description), runs OnOpen and returns it.
    public static T OpenUIWindow<T>() where T : UIWindowBase
    {
        return (T)OpenUIWindow(typeof(T));
    }

    // Opens a window by its class name (e.g. "GuideWindow"); null when no such class exists.
    public static UIWindowBase OpenUIWindow(string windowName)
    {
        Type type = Prefabs.FindType(windowName);
        if (type == null || !typeof(UIWindowBase).IsAssignableFrom(type))
        {
            Debug.LogError("UIManager: no window class " + windowName);
            return null;
        }
        return OpenUIWindow(type);
    }

    private static UIWindowBase OpenUIWindow(Type type)
    {
        FrameworkDriver.Ensure();
        UIWindowBase ui = (UIWindowBase)Prefabs.Make(type.Name, null, type);
        ui.UIEventKey = type.Name;
        s_windows.Add(ui);
        try
        {
            ui.OnInit();
            ui.OnOpen();
        }
        catch (Exception e)
        {
            Debug.LogError("UIManager: opening " + type.Name + ": " + e);
        }
        ui.StartCoroutine(ui.EnterAnim(null, null));
        return ui;
    }

    // The newest open window of type T, or null.
    public static T GetUI<T>() where T : UIWindowBase
    {
        for (int i = s_windows.Count - 1; i >= 0; i--)
        {
            T ui = s_windows[i] as T;
            if (ui != null)
            {
                return ui;
            }
        }
        return null;
    }

    // The newest open window whose name (class name) is windowName, or null.
    public static UIWindowBase GetUI(string windowName)
    {
        for (int i = s_windows.Count - 1; i >= 0; i--)
        {
            if (s_windows[i].gameObject.name == windowName)
            {
                return s_windows[i];
            }
        }
        return null;
    }

    public static List<UIWindowBase> GetOpenWindows()
    {
        return new List<UIWindowBase>(s_windows);
    }

    public static void ShowUI(UIWindowBase ui)
    {
        ui.gameObject.SetActive(true);
        ui.OnRefresh();
    }

    // Runs OnClose, takes the window off the open list at once, then plays ExitAnim and destroys the window at its end.
    // callback: callers pass only null.
    public static void CloseUIWindow(UIWindowBase ui, bool isPlayAnim = true, UICallBack callback = null)
    {
        if (ui == null || !s_windows.Remove(ui))
        {
            return;
        }
        try
        {
            ui.OnClose();
        }
        catch (Exception e)
        {
            Debug.LogError("UIManager: closing " + ui.gameObject.name + ": " + e);
        }
        if (isPlayAnim)
        {
            FrameworkDriver.Ensure().StartCoroutine(ExitAndDestroy(ui));
        }
        else
        {
            UnityEngine.Object.Destroy(ui.gameObject);
        }
    }

    public static void CloseUIWindow<T>() where T : UIWindowBase
    {
        CloseUIWindow(GetUI<T>());
    }

    // Closes every open window, newest first, without exit animations.
    public static void CloseAllUI()
    {
        for (int i = s_windows.Count - 1; i >= 0; i--)
        {
            if (i < s_windows.Count)
            {
                CloseUIWindow(s_windows[i], false);
            }
        }
    }

    private static IEnumerator ExitAndDestroy(UIWindowBase ui)
    {
        yield return ui.ExitAnim(null, null);
        UnityEngine.Object.Destroy(ui.gameObject);
    }

    #region host input

    // Fires the click handlers of the element `element` (see the contracts); false when none is found or it is blocked.
    public static bool FireClick(string element, string window = null, int index = 0)
    {
        UIInputListener listener = FindListener(element, window, index, true);
        if (listener == null || !IsClickable(listener.gameObject))
        {
            return false;
        }
        bool fired = false;
        foreach (UIInputListener.Registration reg in listener.m_registrations.ToArray())
        {
            if (reg.onClick == null || !listener.m_registrations.Contains(reg))
            {
                continue;
            }
            InputUIOnClickEvent e = new InputUIOnClickEvent { m_pram = reg.parm, EventKey = reg.eventKey };
            bool next = FrameWork.GuideSystem.GuideSystemBase.FilterClick(e);
            fired = true;
            try
            {
                reg.onClick(e);
            }
            catch (Exception ex)
            {
                Debug.LogError("click " + reg.eventKey + ": " + ex);
            }
            FrameWork.GuideSystem.GuideSystemBase.ClickDone(next);
        }
        return fired;
    }

    // Fires the long-press handlers of the element with `type`; after a PressDown, LongPress follows once the press has lasted 0.5 s.
    public static bool FireLongPress(string element, InputUIEventType type, string window = null, int index = 0)
    {
        UIInputListener listener = FindListener(element, window, index, false);
        if (listener == null || !IsClickable(listener.gameObject))
        {
            return false;
        }
        if (type == InputUIEventType.PressDown)
        {
            listener.m_longPressFired = false;
            listener.m_pressTime = Time.realtimeSinceStartup;
            if (!s_pressed.Contains(listener))
            {
                s_pressed.Add(listener);
            }
        }
        else if (type == InputUIEventType.PressUp)
        {
            s_pressed.Remove(listener);
        }
        else
        {
            listener.m_longPressFired = true;
        }
        FirePress(listener, type);
        return true;
    }

    private static void FirePress(UIInputListener listener, InputUIEventType type)
    {
        foreach (UIInputListener.Registration reg in listener.m_registrations.ToArray())
        {
            if (reg.onLongPress == null || !listener.m_registrations.Contains(reg))
            {
                continue;
            }
            try
            {
                reg.onLongPress(new InputUILongPressEvent { m_LongPressType = type });
            }
            catch (Exception ex)
            {
                Debug.LogError("long press " + reg.eventKey + ": " + ex);
            }
        }
    }

    // One frame: held presses turn into LongPress after 0.5 s.
    internal static void Tick()
    {
        foreach (UIInputListener listener in s_pressed.ToArray())
        {
            if (listener == null || !listener.gameObject.activeInHierarchy)
            {
                s_pressed.Remove(listener);
                continue;
            }
            if (!listener.m_longPressFired && Time.realtimeSinceStartup - listener.m_pressTime >= c_longPressTime)
            {
                listener.m_longPressFired = true;
                FirePress(listener, InputUIEventType.LongPress);
            }
        }
    }

    private static bool IsClickable(GameObject go)
    {
        if (!go.activeInHierarchy)
        {
            return false;
        }
        Button button = go.GetComponent<Button>();
        return button == null || (button.enabled && button.interactable);
    }

    // The index-th listener (in creation order) on an element named `element` in the open windows, newest window first.
    private static UIInputListener FindListener(string element, string window, int index, bool click)
    {
        List<UIInputListener> found = new List<UIInputListener>();
        for (int i = s_windows.Count - 1; i >= 0; i--)
        {
            UIWindowBase ui = s_windows[i];
            if (ui == null || (window != null && ui.gameObject.name != window))
            {
                continue;
            }
            List<UIInputListener> inWindow = new List<UIInputListener>();
            Collect(ui.transform, element, click, inWindow);
            inWindow.Sort((a, b) => a.m_seq.CompareTo(b.m_seq));
            found.AddRange(inWindow);
        }
        return index >= 0 && index < found.Count ? found[index] : null;
    }

    private static void Collect(Transform tr, string element, bool click, List<UIInputListener> found)
    {
        if (tr.gameObject.name == element)
        {
            UIInputListener listener = tr.GetComponent<UIInputListener>();
            if (listener != null && listener.Has(click))
            {
                found.Add(listener);
            }
        }
        for (int i = 0; i < tr.childCount; i++)
        {
            Collect(tr.GetChild(i), element, click, found);
        }
    }

    #endregion
}

// A scroll list that makes one item per data row and fills it through SetContent.
public class ReusingScrollRect : ScrollRect
{
    private string m_uiEventKey;
    private string m_itemName;
    private List<Dictionary<string, object>> m_data;
    private readonly List<ReusingScrollItemBase> m_items = new List<ReusingScrollItemBase>();

    public void Init(string uiEventKey, string itemName)
    {
        m_uiEventKey = uiEventKey;
        m_itemName = itemName;
    }

    public void SetData(List<Dictionary<string, object>> data)
    {
        Dispose();
        m_data = data;
        for (int i = 0; i < m_data.Count; i++)
        {
            ReusingScrollItemBase item = (ReusingScrollItemBase)Prefabs.Make(m_itemName, transform, typeof(ReusingScrollItemBase));
            item.UIEventKey = m_uiEventKey + "_" + m_itemName + "_" + i;
            m_items.Add(item);
        }
        Refresh();
    }

    // Calls SetContent(index, row) on every item again.
    public void Refresh()
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            m_items[i].SetContent(i, m_data[i]);
        }
    }

    // Destroys the items.
    public void Dispose()
    {
        foreach (ReusingScrollItemBase item in m_items)
        {
            if (item != null)
            {
                item.RemoveAllListener();
                Destroy(item.gameObject);
            }
        }
        m_items.Clear();
    }
}

// Base of the items of a ReusingScrollRect.
public class ReusingScrollItemBase : UIBase
{
    public virtual void SetContent(int index, Dictionary<string, object> data)
    {
    }
}

public static class UGUITool
{
    // Sets the image's sprite to the (placeholder) sprite named spriteName.
    public static void set_icon(this Image image, string spriteName, bool isNativeSize = false)
    {
        if (image != null)
        {
            image.sprite = ResourceManager.Load<Sprite>(spriteName);
        }
    }

    // Sets go's SpriteRenderer sprite (adding the renderer when missing).
    public static void set_SpriteRender(GameObject go, string spriteName)
    {
        Prefabs.GetOrAdd<SpriteRenderer>(go).sprite = ResourceManager.Load<Sprite>(spriteName);
    }
}
