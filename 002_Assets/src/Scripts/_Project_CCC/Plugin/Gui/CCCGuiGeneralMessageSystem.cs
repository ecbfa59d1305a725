/*
 * Queues text messages and shows them one at a time by cloning a hidden template text box.
 * UpdateEditorGuiMessage must be called every frame: when the countdown has run out it starts the
 * oldest queued message, then waits 1.5 seconds of CUtils.DeltaTime before it starts the next one.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Use with gui text box.
 * Usually not set visible.
 */

public class CCCGuiGeneralMessageSystem
{
    /// <summary>
    /// Seconds left before the next queued message may start; zero or below means the next message
    /// can start.
    /// </summary>
    float m_fGuiMessageTimer = 0;    
    CGuiTextBox m_TBMessageObj = null;
    List<string> m_GuiMessageList = new List<string>(); 

    public CCCGuiGeneralMessageSystem(CGuiTextBox _textObj)
    {
        if (_textObj == null)
        {
            CDralaviaDebug.LogError("text object is null!");
        }
        m_TBMessageObj = _textObj;
        // The template itself stays hidden; only the clones made in StartEditorGuiMessage are set
        // to render.
        m_TBMessageObj.RenderActive = false;
        m_TBMessageObj.Enabled = true;
    }
        
    public void ShowEditorGuiMessage(string _message)
    {        
        m_GuiMessageList.Add(_message);
    }
   
    protected void StartEditorGuiMessage(string _message)
    {
        if (m_TBMessageObj == null)
        {
            CDralaviaDebug.LogError("text object is null!");
        }
        // Each message gets its own copy of the template, placed at the same position under the
        // same parent, so messages started in a row can be on screen together.
        GameObject gameObj = (GameObject)GameObject.Instantiate(m_TBMessageObj.gameObject);
        gameObj.transform.position = m_TBMessageObj.transform.position;
        gameObj.transform.parent = m_TBMessageObj.transform.parent;        
        gameObj.AddComponent<CAutoDestruct>();
        CGuiTextBox copyText = gameObj.GetComponent<CGuiTextBox>();

        copyText.Text = _message;        
        copyText.RenderActive = true;
    }


    public void UpdateEditorGuiMessage()
    {
        if(m_GuiMessageList != null && m_GuiMessageList.Count > 0)
        {
            if (m_fGuiMessageTimer <= 0)
            {
                string deleteMessage = null;
                // Only the first, oldest message is taken because the loop breaks after one pass.
                // Remove then drops the first equal entry, so duplicate texts are still shown once
                // each.
                foreach (string message in m_GuiMessageList)
                {                
                    StartEditorGuiMessage(message);                    
                    deleteMessage = message;
                    m_fGuiMessageTimer = 1.5f;
                    break;
                }
                if (deleteMessage != null)
                {
                    m_GuiMessageList.Remove(deleteMessage);
                }
            }
            else
            {
                // The countdown only runs while messages are queued. After the queue empties, a
                // newly added message waits out whatever time was left, up to the full 1.5
                // seconds.
                m_fGuiMessageTimer -= CUtils.DeltaTime;
            }
        }
    }

}
