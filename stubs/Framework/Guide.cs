// Stand-in for the framework's tutorial guide: GuideSystemBase steps through the GuideData rows, GuideWindowBase points a finger at UI elements.
//
// Rules (agreed with the data helper): the steps are the rows of table "GuideData" in file order; the index of the next row to run is
// saved in record "GuideRecord", key "step". Start() begins at that row when GuideStartCondition(row) holds, opening the window
// "GuideWindow" and calling GuideBehave(). While a guide runs, every frame: GuideBehaveByUI(ui) once the step's window (column
// GuideWindowName) is open (once per window instance), then Next() when GuideNextCondition() is true. Next() moves to the next row if
// GuideStartCondition(next row) holds, else the guide ends (OnEndGuide, guide window closed). Clicks always pass (blocking is the
// mask's work); a click that GuideClickFilter accepts moves the guide to its next step once its handlers ran.
using System;
using UnityEngine;

namespace FrameWork.GuideSystem
{
    public class GuideSystemBase
    {
        public const string c_GuideWindowNameKey = "GuideWindowName";
        public const string c_GuideObjectNameKey = "GuideObjectName";
        public const string c_GuideItemNameKey = "GuideItemName";
        public const string c_guideWindowName = "GuideWindow";

        private const string c_tableName = "GuideData";
        private const string c_recordName = "GuideRecord";
        private const string c_recordKey = "step";

        private static GuideSystemBase s_running;

        protected SingleData m_currentGuideData;
        protected GuideWindowBase m_guideWindowBase;

        private DataTable m_guideData;
        private int m_stepIndex;
        private UIWindowBase m_behavedUI;

        public bool IsStart
        {
            get { return s_running == this; }
        }

        public void Init()
        {
            m_guideData = DataManager.GetData(c_tableName);
            m_stepIndex = RecordManager.GetIntRecord(c_recordName, c_recordKey, 0);
        }

        // Begins the guide at the saved step when its start condition holds.
        public void Start()
        {
            if (IsStart || m_stepIndex >= m_guideData.TableIDs.Count)
            {
                return;
            }
            SingleData row = m_guideData.GetLineFromKey(m_guideData.TableIDs[m_stepIndex]);
            if (!GuideStartCondition(row))
            {
                return;
            }
            FrameworkDriver.Ensure();
            s_running = this;
            BeginStep(row);
        }

        // Ends the current step: on to the next row, or the end of the guide.
        public void Next()
        {
            if (!IsStart)
            {
                return;
            }
            m_stepIndex++;
            RecordManager.SaveRecord(c_recordName, c_recordKey, m_stepIndex);
            SingleData next = m_stepIndex < m_guideData.TableIDs.Count ? m_guideData.GetLineFromKey(m_guideData.TableIDs[m_stepIndex]) : null;
            if (next != null && GuideStartCondition(next))
            {
                BeginStep(next);
                return;
            }
            s_running = null;
            OnEndGuide();
            UIManager.CloseUIWindow(m_guideWindowBase);
        }

        protected virtual bool GuideStartCondition(SingleData guideData)
        {
            return guideData != null;
        }

        protected virtual bool GuideNextCondition()
        {
            return false;
        }

        protected virtual void GuideBehave()
        {
        }

        protected virtual void GuideBehaveByUI(UIWindowBase ui)
        {
        }

        protected virtual void OnEndGuide()
        {
        }

        protected virtual bool GuideClickFilter(InputUIOnClickEvent e)
        {
            return true;
        }

        private void BeginStep(SingleData row)
        {
            m_currentGuideData = row;
            m_behavedUI = null;
            EnsureGuideWindow();
            GuideBehave();
        }

        private void EnsureGuideWindow()
        {
            GuideWindowBase open = (GuideWindowBase)(UIManager.GetUI(c_guideWindowName) ?? UIManager.OpenUIWindow(c_guideWindowName));
            if (open != m_guideWindowBase)
            {
                m_guideWindowBase = open;
                m_behavedUI = null;
            }
        }

        // One frame of the running guide (its window reopened if something closed it).
        private void Tick()
        {
            EnsureGuideWindow();
            string windowName = m_currentGuideData.GetString(c_GuideWindowNameKey);
            UIWindowBase ui = windowName != null ? UIManager.GetUI(windowName) : null;
            if (ui != null && ui != m_behavedUI)
            {
                m_behavedUI = ui;
                GuideBehaveByUI(ui);
            }
            if (IsStart && GuideNextCondition())
            {
                Next();
            }
        }

        internal static void TickAll()
        {
            if (s_running != null)
            {
                s_running.Tick();
            }
        }

        // Whether a click moves the running guide on: as GuideClickFilter says; never while no guide runs.
        internal static bool FilterClick(InputUIOnClickEvent e)
        {
            if (s_running == null)
            {
                return false;
            }
            try
            {
                return s_running.GuideClickFilter(e);
            }
            catch (Exception ex)
            {
                Debug.LogError("GuideClickFilter: " + ex);
                return false;
            }
        }

        // After a click's handlers ran: the next step when the guide accepted the click.
        internal static void ClickDone(bool next)
        {
            if (next && s_running != null)
            {
                s_running.Next();
            }
        }
    }

    // Base of the game's guide window: places the finger over a target.
    public class GuideWindowBase : UIWindowBase
    {
        // Shows `finger` over target (position + offset), or hides it when showFinger is false.
        public void ShowGuideUI(RectTransform finger, GameObject target, Vector3 offset, bool showFinger)
        {
            finger.gameObject.SetActive(showFinger && target != null);
            if (target != null)
            {
                finger.position = target.transform.position + offset;
            }
        }

        // The finger `fingerName` of this window over the element objName of window ui.
        public void ShowGuideUIByObject(string fingerName, UIWindowBase ui, string objName, Vector3 offset, bool showFinger)
        {
            ShowGuideUI(GetRectTransform(fingerName), ui != null ? ui.GetGameObject(objName) : null, offset, showFinger);
        }

        // The finger `fingerName` of this window over the item itemName created by window ui.
        public void ShowGuideUIByItem(string fingerName, UIWindowBase ui, string itemName, Vector3 offset, bool showFinger)
        {
            UIBase item = ui != null && itemName != null ? ui.FindItem(itemName) : null;
            ShowGuideUI(GetRectTransform(fingerName), item != null ? item.gameObject : null, offset, showFinger);
        }
    }
}
