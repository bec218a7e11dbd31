/*
 * Coroutine tasks that change Unity scenes while keeping a back stack. A switch pushes the current
 * scene's name and payload and then loads the target, and a back pops the last entry and loads
 * that scene. A shared static lock lets only one of these tasks load at a time. A task started
 * while another holds the lock only logs a warning and never calls its callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
class SceneTaskCenter
{
    /// <summary>
    /// Set while a switch or back task is loading, and cleared before that task's callback runs.
    /// </summary>
    public static bool locked { get; set; }
}

public class SceneBackTask : CouroutineTask.CoroutineTask
{
    private System.Action m_Complete;

    public SceneBackTask(System.Action complete = null)
    {
        this.m_Complete = complete;
    }

    public override void OnCanceled()
    {

    }

    public override void OnFinished()
    {

    }

    public override IEnumerator Run()
    {
        if (!SceneTaskCenter.locked)
        {
            SceneTaskCenter.locked = true;

            SceneData data = SceneStack.Ins.Pop();
            // With no entry to return to, no scene loads, but the lock is still released and the
            // callback still runs.
            if (data != null)
            {
                var op = SceneManager.LoadSceneAsync(data.name);
                yield return op;

                // Unused assets are unloaded after the new scene is in place, so assets used only
                // by the old scene can be freed.
                yield return Resources.UnloadUnusedAssets();
            }

            SceneTaskCenter.locked = false;

            if (m_Complete != null)
            {
                m_Complete();
            }

        }
        else
        {
            Debug.LogWarning("try to back when a scene task is already running.");
        }
    }
}

public class SceneSwitchTask : CouroutineTask.CoroutineTask
{
    private string m_Name;
    private System.Action m_Complete;
    private object m_Data;

    public SceneSwitchTask(string name, object data = null, System.Action complete = null)
    {
        this.m_Name = name;
        this.m_Complete = complete;
        this.m_Data = data;
    }

    public override void OnCanceled()
    {

    }

    public override void OnFinished()
    {

    }

    public override IEnumerator Run()
    {
        if (!SceneTaskCenter.locked)
        {
            SceneTaskCenter.locked = true;
            // 记下离开的场景，SceneBackTask 才能返回
            SceneStack.Ins.Push(new SceneData(SceneManager.GetActiveScene().name, m_Data));

            var op = SceneManager.LoadSceneAsync(m_Name);
            yield return op;

            yield return Resources.UnloadUnusedAssets();

            SceneTaskCenter.locked = false;

            if (m_Complete != null)
            {
                m_Complete();
            }
        }
        else
        {
            Debug.LogWarning("try to load scene when a scene task is already running." + m_Name);
        }
    }
}

class SceneData
{
    public string name;
    public object info;

    public SceneData(string name, object info)
    {
        this.name = name;
        this.info = info;
    }
}
