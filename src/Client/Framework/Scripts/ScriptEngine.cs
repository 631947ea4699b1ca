/*
 * Runs a table-driven script of command rows from a ScriptCommandMaster, each row carrying a
 * command name, up to six arguments and text. Play by label jumps to the row after that Label, and
 * Play by index dispatches the row through SendMessage to the method named like its command.
 * currentScriptID is the shared cursor: handlers advance it with Finish, either at once, from a
 * container callback or at the end of a coroutine, while End and SceneLoad reset it and call
 * onEnded. Most arguments pass through ScriptVar for replacement and parsing, and clear flags
 * persist per label in PlayerPrefsEx.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.InputDevice;
using Client.Framework.Sounds;
using Client.Framework.Behaviours.UI;
using Client.Game.Model.Master;
using Client.Game.View.Scripts;
using DG.Tweening;

namespace Client.Framework.Scripts
{
	public class ScriptEngine : SceneSingleton<ScriptEngine> 
	{
		public bool IsPause { get; set; }

		private enum Command
		{
			SceneLoad,
			PlayLabel,
			End,
			ExecFunction,
			ResourcePreLoad,
			Wait,
			Touchable,
			ClearFlag,
			IsClearFlag,
			AddItem,
			FadeIn,
			FadeOut,
			Bgm,
			BgmFadeOut,
			SE,
			StopSE,
			Text,
			HideText,
			CreateBg,
			HideBg,
			CreateMaskBg,
			HideMaskBg,
			TextClose,
			CreateObject,
			DeleteObject,
			MoveObject,
			SetObject,
			Animation,
			AnimationStop,
			AnimationWait,
			TouchWait,
			TouchArea,
			OpenDialog,
			CloseDialog,
			CustumExecute,
			AllHideCell,
			HideCell,
			AllSlidable,
			SetSlidableCell,
			WaitSlide,
			WaitErace,
			Equipment,
		}

		/// <summary>
		/// Cursor value meaning no script is running; Finish and IsFinished test for it.
		/// </summary>
		private const int SCRIPT_ID_NONE = -1;
		private Dictionary<string, int> labels = new Dictionary<string, int>();
		private List<ScriptCommandModel> scripts;

		private int currentScriptID;
		private float stringInterval;

		private bool initialized = false;
		private ScriptEngineContainer scriptContainer;
		private const float FadeTime = 0.5f;
		public float autoTimer;
		private bool isPlayMotionCoroutine = false;

		/// <summary>
		/// Starts as a no-op so End can call it even before any labelled Play.
		/// </summary>
		private Action onEnded = ()=>{};

		public void Initialize(ScriptEngineContainer scriptContainer
		                       , ScriptCommandMaster scriptCommandMaster
		                       , ScriptVarMaster scriptVarMaster)
		{
			// The container is stored before the early return, so a later call swaps it in; it
			// must be set before SetScriptCommandMaster, whose InitializeGame calls into it.
			this.scriptContainer = scriptContainer;
			
			if (initialized) return;
			base.Initialize ();
			
			ScriptVar.Instance.Load(scriptVarMaster);
			SetScriptCommandMaster(scriptCommandMaster);

			initialized = true;
		}
		
		public List<string> GetAllLabelList()
		{
			return labels.Keys.ToList ();
		}

		public void SetScriptCommandMaster(ScriptCommandMaster scriptCommandMaster)
		{
			scripts = scriptCommandMaster.GetAllRecord<ScriptCommandModel> ();
			currentScriptID = SCRIPT_ID_NONE;
			for (int i=0; i<scripts.Count; i++) {
				ScriptCommandModel model = scripts [i];
				// Each Label row maps its arg1 to its own index; a repeated label name keeps the
				// last row.
				if (model.command == "Label") {
					labels [model.arg1] = i;
				}
			}
			InitializeGame ();
		}
		
		public bool IsExistLabel(string label)
		{
			// A label cleared at least once counts as absent, so Play refuses to run it again.
			if (GetClearFlagCount (label) > 0) {
				return false; //クリア済み
			}
			
			return labels.ContainsKey (label);
		}

		public void Play(string label, Action onEnded)
		{
			if (!IsExistLabel (label)) {
				Debug.Log ("Label[" + label + "] is not found...");
				Debug.Assert (false, "Assert Failed!!");
				return;
			}
			
			this.onEnded = onEnded;
			// Execution starts on the row after the Label row; e.g. a label at index 10 starts at
			// row 11.
			Play (labels [label] + 1);
		}

		public void Play(int script_id)
		{
			currentScriptID = script_id;
			ScriptCommandModel script = scripts [script_id];
			string command = script.command;
			
			// Landing directly on a Label row just steps over it.
			if (command == "Label") {
				Debug.Assert (false, "Assert Failed!!");
				Play (script_id + 1);
			} else {
				try {
					// The parse only checks the name: an unknown command is dumped and logged but
					// still sent, and SetSkin, DeleteAllObject, LoadSound, Dialog and SelectDialog
					// are reached this way although the enum lacks them.
					Enum.Parse (typeof(Command), command);
				} catch (ArgumentException) {
					_Dump(script);
					Debug.Log("command[" + command + "]がありません");
				}
				// SendMessage calls the same-named method on this object's components, private
				// ones included, with the row as argument; each handler must end in Finish, End or
				// a callback that calls one of them.
				SendMessage (command, script);
			}
		}

		public void Finish()
		{
			// Idle means nothing to advance, so a late callback arriving after End does nothing.
			if (currentScriptID == SCRIPT_ID_NONE) return;
			Play (currentScriptID + 1);
		}
		
		public bool IsFinished()
		{
			return (currentScriptID == SCRIPT_ID_NONE) ? true : false;
		}
		
		private void _Dump(ScriptCommandModel model)
		{
			string msg = "[" + model.id + "] command[" + model.command + "] ";
			if (string.IsNullOrEmpty (model.arg1) == false) msg += string.Format ("arg1[{0}] ", model.arg1);
			if (string.IsNullOrEmpty (model.arg2) == false)	msg += string.Format ("arg2[{0}] ", model.arg2);
			if (string.IsNullOrEmpty (model.arg3) == false)	msg += string.Format ("arg3[{0}] ", model.arg3);
			if (string.IsNullOrEmpty (model.arg4) == false)	msg += string.Format ("arg4[{0}] ", model.arg4);
			if (string.IsNullOrEmpty (model.arg5) == false)	msg += string.Format ("arg5[{0}] ", model.arg5);
			if (string.IsNullOrEmpty (model.arg6) == false)msg += string.Format ("arg6[{0}] ", model.arg6);
			if (string.IsNullOrEmpty (model.text) == false)	msg += string.Format ("text[{0}] ", model.text);
			Debug.Log (msg);
		}
	
		//--------------------------------------------
		//ResourceManager
		//--------------------------------------------
		private void InitializeGame()
		{
			scriptContainer.Initialize ();
		}
		private void SceneLoad(ScriptCommandModel script)
		{
			// End runs first, so the container is torn down and onEnded fires before the fade-out
			// that precedes the load.
			End ();
			string nextScene = ScriptVar.Instance.ReplaceString (script.arg1);
			GameSingleton<SceneManager>.Instance.Load (nextScene);
		}
		private void PlayLabel(ScriptCommandModel script)
		{
			_Dump(script);
			string label = ScriptVar.Instance.ReplaceString (script.arg1);
			// The jumped-to sequence keeps the running one's onEnded.
			Play (label, this.onEnded);
		}
		private void ClearFlag(ScriptCommandModel script)
		{
			_Dump(script);
			string label = ScriptVar.Instance.ReplaceString (script.arg1);
			// The flag is a per-label count; once it is above zero, IsExistLabel hides that label.
			int count = GetClearFlagCount (label) + 1;
			PlayerPrefsEx.SetInt ("ScriptEngineReadedLabel_" + label, count, true);
			Finish ();
		}
		private void IsClearFlag(ScriptCommandModel script)
		{
			_Dump(script);
			string label = ScriptVar.Instance.ReplaceString (script.arg1);
			// Continues only if the label has been cleared at least once; otherwise the whole
			// script ends.
			if (GetClearFlagCount (label) > 0) {
				Finish ();
			} else {
				End ();
			}
		}
		public int GetClearFlagCount(string label)
		{
			// Labels never cleared read as 0.
			return PlayerPrefsEx.GetInt ("ScriptEngineReadedLabel_" + label, 0);
		}
		private void End()
		{
			// Clears every DOTween tween, not only those the script started.
			DOTween.Clear(true);
			scriptContainer.End ();
			// The cursor is reset before onEnded, so the callback can start another Play.
			currentScriptID = SCRIPT_ID_NONE;
			onEnded();
		}
		private void StayEnd()
		{
			// Unlike End, this leaves the container and the tweens as they are.
			currentScriptID = SCRIPT_ID_NONE;
			onEnded();
		}
		private void Eternal(){} //何もしない
		
		//プリロード
		public void ResourcePreLoad(ScriptCommandModel script)
		{
			int sheetCnt = 0;
			
			// The scan runs from the next row to the first End row, so an End row must follow this
			// command.
			for(int i=(currentScriptID + 1) ; scripts[i].command != Command.End.ToString() ; i++)
			{
				ScriptCommandModel preScript = scripts [i];
				if (preScript.command == Command.CreateObject.ToString ())
				{
					string replaced = ScriptVar.Instance.ReplaceString (preScript.arg2);
					GameSingleton<ResourceManager>.Instance.LoadPrefabs (new string[] { replaced });
					++sheetCnt;
				}
				else if(preScript.command == Command.CreateBg.ToString ())
				{
					string resourceReplaced = ScriptVar.Instance.ReplaceString (preScript.arg2);
					string sheetReplaced = ScriptVar.Instance.ReplaceString (preScript.arg1);
					if (string.IsNullOrEmpty (sheetReplaced) == false)
					{
						// The sheet path is arg2 followed by arg1; rows with an empty arg1 load
						// nothing.
						GameSingleton<ResourceManager>.Instance.LoadSpriteSheets (new string[] { resourceReplaced + sheetReplaced });
						++sheetCnt;
					}
				}
				else if(preScript.command == Command.Bgm.ToString ())
				{
				string bgm = ScriptVar.Instance.ReplaceString (preScript.arg1);
				// BGM rows are registered but not counted, so they alone do not trigger the
				// loading wait.
				GameSingleton<SoundManager>.Instance.SetBGM (new string[] {bgm});
				}
			}

			//読み込んでからルートスクリーンにUIを追加しないと、画像がぬけてしまう
			if (sheetCnt > 0) {
				// E.g. two CreateObject rows give a count of 2, so the loading overlay stays on
				// until ResourcesLoaded calls back, and only then does the script move on.
				SceneSingleton<LoadingContainer>.Instance.SetActive (true);
				GameSingleton<ResourceManager>.Instance.ResourcesLoaded (() => {
					SceneSingleton<LoadingContainer>.Instance.SetActive (false);
					Finish ();
				});
			} else {
				Finish ();
			}
		}
		
		//任意のイベントを動かす
		//1:ゲームオブジェクト名
		//2:関数名
		private void ExecFunction(ScriptCommandModel script)
		{
			_Dump(script);
			string objName = ScriptVar.Instance.ReplaceString (script.arg1);
			string funcName = ScriptVar.Instance.ReplaceString (script.arg2);
			GameObject obj = GameObject.Find (objName);
			// A missing object is skipped without notice and the script continues.
			if (obj != null) {
				obj.SendMessage (funcName);
			}
			Finish ();
		}
		
		//Waitする
		//1:どのくらいのじかん
		private void Wait(ScriptCommandModel script)
		{
			_Dump(script);
			float time = ScriptVar.Instance.FloatParse (script.arg1);
			StartCoroutine (_wait (time));
		}
		
		private void TouchWait(ScriptCommandModel script)
		{
			_Dump(script);
			StartCoroutine (_touchWait ());
		}
		private IEnumerator _wait(float wait_time)
		{
			float time = 0;
			for(; ; )
			{
				// Elapsed time builds from frame deltas, so a 1.0 s wait at 60 fps ends after
				// about 60 frames; a zero or negative time finishes on the first pass without
				// yielding.
				time += Time.deltaTime;
				if(wait_time <= time)
				{
					break;
				}
				yield return null;
			}
			Finish ();
		}
		
		private IEnumerator _touchWait()
		{
			while(true) {
				// Yields before checking, then waits for a touch to start, for every touch to
				// lift, and for one more frame before continuing.
				yield return null;
				if(0 < InputManager.Instance.touchCount)
				{
					break;
				}
			}
			while(true) {
				if(InputManager.Instance.touchCount == 0)
				{
					break;
				}
				yield return null;
			}
			yield return null;
			Finish ();
		}
		//テキストや背景のタッチを一時停止する
		//1:1なら停止
		private void Touchable(ScriptCommandModel script)
		{
			_Dump(script);
			int stopTouch = ScriptVar.Instance.IntParse (script.arg1);
			
			// An arg1 of 0 enables touch; any other number disables it.
			scriptContainer.SetTouchable (stopTouch == 0 ? true : false);
			Finish ();
		}
		//アイテムを所有情報に登録する
		//1:ID
		//2:Inventory なら所持品 それ以外は所有情報
		//3:数
		private void AddItem(ScriptCommandModel script)
		{
			_Dump(script);
			
			int itemId = ScriptVar.Instance.IntParse (script.arg1);
			string type = ScriptVar.Instance.ReplaceString (script.arg2);
			int count = ScriptVar.Instance.IntParse (script.arg3);
			
			// Only the exact string Inventory selects the inventory; any other value, empty
			// included, goes to possession.
			if(type == "Inventory")
			{
				Singleton<ItemInventory>.Instance.Add (itemId, count, "シナリオ中にもらったアイテムです", 0, true);
			}
			else
			{
			    Singleton<ItemPossession>.Instance.Add (itemId, count, true);
			}
			
			Finish ();
		}
		//暗転抜け
		//1:フェードの時間
		//2:1以外なら暗転の終わり待ち
		private void FadeIn(ScriptCommandModel script)
		{
			_Dump(script);
			
			float fadeTime = FadeTime;
			// An empty arg1 keeps the 0.5 s default.
			if (script.arg1 != string.Empty) {
				fadeTime = ScriptVar.Instance.FloatParse (script.arg1);
			}
			GameSingleton<SceneManager>.Instance.FadeIn (fadeTime);
			
			// With arg2 empty or not 1 the script waits for the fade to end; with 1 it moves on at
			// once while the fade keeps running.
			if (script.arg2 == string.Empty || ScriptVar.Instance.IntParse (script.arg2) != 1) {
				StartCoroutine (_fadeInFinish ());
			} else {
				Finish ();
			}
		}
		//暗転
		//1:フェードの時間
		//2:1以外なら暗転の終わり待ち
		private void FadeOut(ScriptCommandModel script)
		{
			_Dump(script);
			
			float fadeTime = FadeTime;
			if (script.arg1 != string.Empty) {
				fadeTime = ScriptVar.Instance.FloatParse (script.arg1);
			}
			// Uses SceneManager's default transition, which replaces any other transition
			// currently selected.
			GameSingleton<SceneManager>.Instance.FadeOut (fadeTime);
			
			if (script.arg2 == string.Empty || ScriptVar.Instance.IntParse (script.arg2) != 1) {
				StartCoroutine (_fadeOutFinish ());
			} else {
				Finish ();
			}
		}
		
		private IEnumerator _fadeInFinish()
		{
			for (;;) {
				// Polled once per frame; IsFading also reports false when SceneManager has no
				// transition selected.
				if (!GameSingleton<SceneManager>.Instance.IsFading ()) {
					break;
				}
				yield return 0;
			}
			Finish ();
		}
		private IEnumerator _fadeOutFinish()
		{
			for (;;) {
				if (!GameSingleton<SceneManager>.Instance.IsFading ()) {
					break;
				}
				yield return 0;
			}
			Finish ();
		}
	
		
		//bgmを再生する
		//1:BGMファイルのリソースパス
		private void Bgm(ScriptCommandModel script)
		{
			_Dump(script);
		   GameSingleton<SoundManager>.Instance.PlayBGM(ScriptVar.Instance.ReplaceString (script.arg1), false);
			Finish ();
		}
		
		private void BgmFadeOut(ScriptCommandModel script)
		{
			_Dump(script);
			GameSingleton<SoundManager>.Instance.StopBGM ();
			Finish ();
		}
		
		//SEを再生する
		//1::SEファイルのリソースパス
		private void SE(ScriptCommandModel script)
		{
			_Dump(script);
			// arg1 is passed as written, without ScriptVar replacement, unlike Bgm.
			GameSingleton<SoundManager>.Instance.PlaySE (script.arg1, SoundManager.BusIndex.SE);
			Finish ();
		}

		private void StopSE(ScriptCommandModel script)
		{
			_Dump(script);
			GameSingleton<SoundManager>.Instance.StopSE ();
			Finish ();
		}
		
		//テキストを表示する
		private void Text(ScriptCommandModel script)
		{
			_Dump(script);
			// Handlers that pass Finish as a callback hold the script until the container reports
			// completion, while those that call Finish directly continue in the same frame.
			scriptContainer.Text (script, () => {
				Finish ();
			});
		}
		
		private void HideText(ScriptCommandModel script)
		{
			scriptContainer.HideText ();
			Finish ();
		}
		
		private void TouchArea(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.TouchArea(script, () => {
				Finish ();
			});
		}
		
		private void OpenDialog(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.OpenDialog(script);
			Finish ();
		}
		
		private void CloseDialog(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.CloseDialog(script);
			Finish ();
		}
		
		private void CustumExecute(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.CustumExecute(script, () => {
				Finish ();
			});
		}
		//ゲームオブジェクトを生成するのだ
		private void CreateBg(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.CreateBg(script);
			Finish ();
		}
		
		private void HideBg(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.HideBg();
			Finish ();
		}
		
		private void CreateMaskBg(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.CreateMaskBg(script);
			Finish ();
		}
		
		private void HideMaskBg(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.HideMaskBg();
			Finish ();
		}
		
		private void CreateObject(ScriptCommandModel script)
		{
			_Dump(script);
			// With the empty callback the script does not wait for the object to be created.
			scriptContainer.CreateObject(script, () => {
			});
			Finish ();
		}
		
		private void DeleteObject(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.DeleteObject (script);
			Finish ();
		}
		
		private void DeleteAllObject(ScriptCommandModel script)
		{
			scriptContainer.DeleteAllObject();
			Finish ();
		}
		
		private void MoveObject(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.MoveObject(script, () => {
				Finish ();
			});
		}
		
		private void SetObject(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.SetObject(script);
			Finish ();
		}
		
		private void SetSkin(ScriptCommandModel script)
		{
			scriptContainer.SetSkin(script);
			Finish ();
		}
		
		private void Animation(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.Animation (script, () => {
				Finish ();
			});
		}
		
		public void AnimationStop(ScriptCommandModel script)
		{
			_Dump (script);
			scriptContainer.AnimationStop (script);
			Finish ();
		}
		
		private void AnimationWait(ScriptCommandModel script)
		{
			_Dump(script);
			scriptContainer.AnimationWait (script, () => {
				Finish ();
			});
		}
		
		private void AllHideCell(ScriptCommandModel script)
		{
			_Dump(script);
			
			// The puzzle commands need the container to be a PuzzleSceneScriptEngineContainer; any
			// other type makes this cast throw.
			PuzzleSceneScriptEngineContainer container = (PuzzleSceneScriptEngineContainer)scriptContainer;
			container.AllHideCell(script);
			
			Finish();
		}
		
		private void HideCell(ScriptCommandModel script)
		{
			_Dump(script);
			
			PuzzleSceneScriptEngineContainer container = (PuzzleSceneScriptEngineContainer)scriptContainer;
			container.HideCell(script);
			
			Finish();
		}
		
		private void AllSlidable(ScriptCommandModel script)
		{
			_Dump(script);
			
			PuzzleSceneScriptEngineContainer container = (PuzzleSceneScriptEngineContainer)scriptContainer;
			container.AllSlidable(script);
			
			Finish();
		}
		
		private void SetSlidableCell(ScriptCommandModel script)
		{
			_Dump(script);
			
			PuzzleSceneScriptEngineContainer container = (PuzzleSceneScriptEngineContainer)scriptContainer;
			container.SetSlicableCell(script);
			
			Finish();
		}
		
		private void WaitSlide(ScriptCommandModel script)
		{
			_Dump(script);
			
			PuzzleSceneScriptEngineContainer container = (PuzzleSceneScriptEngineContainer)scriptContainer;
			container.WaitSlide(script, () => {
				Finish();
			});
		}
		
		private void WaitErace(ScriptCommandModel script)
		{
			_Dump(script);
			
			PuzzleSceneScriptEngineContainer container = (PuzzleSceneScriptEngineContainer)scriptContainer;
			container.WaitErace(script, () => {
				Finish();
			});
		}
		
		private void Equipment(ScriptCommandModel script)
		{
			_Dump(script);
			
			scriptContainer.Equipment(script);
			Finish();
		}
		
		private void SelectDialog(ScriptCommandModel script)
		{
			_Dump(script);
			Finish();
		}
		
		private void Dialog(ScriptCommandModel script)
		{
			_Dump(script);
			Finish();
		}

		private void LoadSound(ScriptCommandModel script)
		{
			_Dump(script);

			GameSingleton<ResourceManager>.Instance.LoadAudioClips (new string[] { script.arg2 });
			// arg2 is loaded first; once loaded it is registered as BGM or SE according to arg1,
			// and any other arg1 just continues.
			GameSingleton<ResourceManager>.Instance.ResourcesLoaded (() => {
				if (script.arg1 == "BGM"){
					SoundManager.Instance.SetBGM(new string[] { script.arg2});			
				}
				else if (script.arg1 == "SE"){
					SoundManager.Instance.SetSE(new string[] { script.arg2});	
				}
				Finish ();
			});
		}
	}
}
