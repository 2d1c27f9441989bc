using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Threading;

namespace CysaTra.Save
{
    /// <summary>
    /// Runs queued delegates on Unity's main thread during Update; other threads hand work in
    /// through MainThreadTask.
    /// </summary>
    public class SaveBridgeManager : MonoBehaviour {
	public delegate void pTask();

	public static SaveBridgeManager instance;
	
	private Mutex m_lock;
	
	private List<pTask> pTaskList;
	
	// Use this for initialization
	void Awake()
	{
		instance = this;
		this.m_lock = new Mutex();
		this.pTaskList = new List<pTask>();
        
        // Hidden and kept across scene loads so the queue keeps running for the whole session.
        this.hideFlags = HideFlags.HideAndDontSave;

        DontDestroyOnLoad(this.gameObject);
        StartCoroutine(DelayedInit());
	}
	
	public void MainThreadTask( pTask task)
	{
		// The mutex guards the task list because producers may run on other threads while Update
		// drains it.
		this.m_lock.WaitOne();
        try
        {
                this.pTaskList.Add(task);
        }
        catch (System.Exception)
        {
        }
		this.m_lock.ReleaseMutex();
	}

	public void Reload()
	{
        StartCoroutine(DelayedInit());
	}

// Update is called once per frame
void Update()
{
	this.m_lock.WaitOne();
	try
	{
	
	// The list is copied and cleared first so each task runs exactly once per drain.
	pTask[] tasksCopy = this.pTaskList.ToArray();
	this.pTaskList.Clear();
	
	foreach (pTask task in tasksCopy)
	{
		// Tasks run while the mutex is still held, so a task that enqueues from another thread
		// blocks until this loop ends; the mutex is released even if a task throws.
		task();
	}

	}
	finally
	{
	this.m_lock.ReleaseMutex();
	}
}

void OnDestroy()
{
}

private IEnumerator DelayedInit()
{
	yield return new WaitForEndOfFrame();

		while(DataStore.IsBusy())
		{
			yield return new WaitForEndOfFrame();
		}
	}
}
}
