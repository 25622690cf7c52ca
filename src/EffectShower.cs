using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


/// <summary>
/// Effect shower.  帮助世界进行effect 显示
/// </summary>
public class EffectShower:MonoBehaviour
{

	/// <summary>
	/// Requires a TDSTK.Unit on the same object; Awake throws without one.
	/// </summary>
	TDSTK.Unit unit;
	private static EffectPrefabsList effectPrefabsList=null;

	/// <summary>
	/// The ma. key = effectId 
	/// </summary>
	private Dictionary<int,Transform> _m=new Dictionary<int, Transform> ();

	void Awake(){
		injectMap ();
		unit= GetComponent<TDSTK.Unit> ();
		unit.addOnEffectFunc (onEffect);
	}

	/// <summary>
	/// Effects whose ID has no prefab are ignored; the result is true either way.
	/// </summary>
	private bool onEffect(TDSTK.Effect e){

		if (_m.ContainsKey (e.ID)) {
			showEffect (e.ID,e.duration);
		}

		return true;
	}


	/// <summary>
	/// Shows the effect.
	/// </summary>
	/// <returns>The effect. task.</returns>
	/// <param name="eId">Effect identifier.</param>
	/// <param name="time">Time. 持续时间</param>
	public Task showEffect(int eId,float time){

		// Reapplying a running effect only resets its remaining time, so at most one instance per
		// effect ID exists on this unit.
		if (taskMap.ContainsKey (eId)) {
			taskMap[eId].setLeftTime(time);
		} else {

			// The finish callback removes the task from taskMap, so a later showEffect creates a
			// fresh instance. The task is added first: with no time left it finishes at once.
			Task task=new Task(eId,_m[eId],time,new Action<int>((int i)=>{
				taskMap.Remove(i);
			})); 
			taskMap.Add (eId,task);
			task.createEffect(this);
			return task;
		}
				
		return taskMap [eId];
	}

	/// <summary>
	/// Interrupt the specified effectId.
	/// </summary>
	/// <param name="effectId">Effect identifier.</param>
	public void interrupt(int effectId){

		if (taskMap.ContainsKey (effectId)) {
			taskMap [effectId].interrupt();
		}

	}

	/// <summary>
	/// Not called anywhere in this class.
	/// </summary>
	private IEnumerator countdownDestroy(Transform np,float time){
				
		yield return new WaitForSeconds (time);
		Destroy (np.gameObject);
	}

	/// <summary>
	/// 注入effect
	/// </summary>
	private void injectMap(){
		// Loaded once and cached in a static field for all showers.
		if (effectPrefabsList == null) {
			effectPrefabsList=Resources.Load<EffectPrefabsList>("EffectList");
		}
		foreach (EffectPrefab e in effectPrefabsList.effectPrefabs) {
			try{
				// A duplicate effectId is logged and rethrown, which aborts Awake.
				_m.Add(e.effectId,e.prefab);
			}catch(Exception ex){
				Debug.LogError("e.id="+e.effectId+" error ="+ex);
				throw ex;
			}
		}
	}



	private Dictionary<int,Task> taskMap=new Dictionary<int, Task>();

	/// <summary>
	/// One timed effect instance parented to the owning unit.
	/// </summary>
	public class Task{

		public int effectId;
		public Transform t;
		private Transform np;
		public float leftTime;
		internal Action<int> finishCB;
		public Action<int> onFinishListener= new Action<int>((int i)=>{});

		public Task(int effectId,Transform t,float leftTime,Action<int> finishCB){
			this.effectId=effectId;
			this.finishCB=finishCB;
			this.leftTime=leftTime;
			this.t=t;
		}

		/// <summary>
		/// Interrupt this instance.
		/// </summary>
		internal void interrupt ()
		{
			// The coroutine is stopped before finish so finish does not run twice.
			if(_workRunner!=null){
				mb.StopCoroutine(_workRunner);
			}
			finish();
		}

		private MonoBehaviour mb;

		public void setLeftTime(float f){
			leftTime=f;
			// Restarting the clock keeps the elapsed time before the reset from being charged
			// against the new duration.
			startAt=Time.time;
		}

		private float startAt;

		public void createEffect(MonoBehaviour mb){
			this.mb=mb;

			np=Instantiate(t,Vector3.zero,Quaternion.identity);
			np.parent=mb.transform;
			np.localPosition=Vector3.zero;
			_workRunner=run();
			mb.StartCoroutine(_workRunner);
		}

		private IEnumerator _workRunner;

		/// <summary>
		/// Counts down in 0.25 second steps, so the effect can outlive its duration by up to about
		/// a quarter second.
		/// </summary>
		public IEnumerator run(){
			startAt=Time.time;
			while(leftTime>0){
				leftTime-=Time.time-startAt;
				startAt=Time.time;
				yield return new WaitForSeconds(0.25f);
			}
			finish();
		}

		private void finish(){
			// Destroys the instance, then notifies the shower and any listener.
			Destroy (np.gameObject);
			finishCB (effectId);
			onFinishListener (effectId);
			_workRunner=null;
		}

		private static Action<int> adb;

	}



}
