/*
 * Keeps one persistent object that covers and uncovers the screen with named SceneTransition
 * children and loads scenes behind that cover. FadeOut and FadeIn select and start a transition
 * and set the step that Update polls, and _fadeOut and _fadeIn advance it each frame until
 * IsFading turns false. Load stores a target and starts a fade-out, and the finished fade-out
 * loads that scene. The finished fade-in switches the transition off and clears the target.
 * Transitions are found by child name and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Scene.SceneTransitions;


namespace Client.Framework.Scene
{
	public class SceneManager : GameSingleton<SceneManager>
	{
		[SerializeField]const string DefaultTransitionPath = "Client/Scripts/Framework/Scene/SceneTransitions/";
		[SerializeField]const string DefaultTransitionName = "ColorFadeTransition";
		[SerializeField]SceneTransition currentTransition = null;
		[SerializeField]const float DefaultFadeTime = 0.25f;

		private Dictionary<string, SceneTransition> transitions = new Dictionary<string, SceneTransition>();
		private string targetSceneName;

		private enum Step
		{
			Idle,
			Fading,
			FadeOut,
			FadeIn,
		}

		private Step step = Step.Idle;
		private Step steped = Step.Idle;

		/// <summary>
		/// Only the registered Instance survives: a duplicate removes this component, not its
		/// GameObject, and skips DontDestroyOnLoad, so the survivor outlives the scene loads it
		/// triggers.
		/// </summary>
		private void Awake()
		{
			if (this != Instance)
			{
				Destroy(this);
				return;
			}
			DontDestroyOnLoad(gameObject);
		}

		public override void Initialize()
		{
			base.Initialize();
			// With no transition assigned, a child named after DefaultTransitionName is built,
			// which is the exact name GetTransition looks up by default; currentTransition stays
			// null until a fade selects it, and other transitions must exist as children under
			// their own names.
			if (currentTransition == null) {
				GameObject tmp = new GameObject(DefaultTransitionName);
				tmp.transform.SetParent(transform);
				tmp.AddComponent<ColorFadeTransition>();
			}
		}
		
		private void Update()
		{
			switch (step) {
			case Step.FadeOut:
				_fadeOut();
				break;
			case Step.FadeIn:
				_fadeIn();
				break;
			}
		}

		public void Load(string targetScene, float fade_time = DefaultFadeTime, string transitionName = DefaultTransitionName)
		{
			targetSceneName = targetScene;
			// steped stays FadeOut only while a fade-out runs, so a Load during one loads at once
			// instead of fading again; the emptied target lets that fade-out end without loading.
			if (steped != Step.FadeOut) {
				FadeOut(fade_time, transitionName);
			} else {
				_loadScene ();
				targetSceneName = string.Empty;
			}
		}

		public void FadeOut(float fade_time = DefaultFadeTime, string transitionName = DefaultTransitionName)
		{
			// The previously selected transition gets SetActive(false) before a different one is
			// chosen, so it does not stay shown.
			if(currentTransition != null && currentTransition != GetTransition(transitionName))
			{
				currentTransition.SetActive(false);
				currentTransition = null;
			}
			currentTransition = GetTransition(transitionName);
			Debug.Assert(currentTransition != null, string.Format("SceneTransition [{0}] is NOT FOUND", transitionName));
			
			currentTransition.transform.gameObject.SetActive(true);
			currentTransition.StartFadeOut(fade_time);
			// Update polls this step each frame; the transition only animates while _fadeOut keeps
			// calling OnFadeOut.
			step = Step.FadeOut;
			steped = Step.FadeOut;
		}

		public void FadeIn(float fade_time = DefaultFadeTime, string transitionName = DefaultTransitionName)
		{
			if(currentTransition != null && currentTransition != GetTransition(transitionName))
			{
				currentTransition.SetActive(false);
				currentTransition = null;
			}
			currentTransition = GetTransition(transitionName);
			Debug.Assert(currentTransition != null, string.Format("SceneTransition [{0}] is NOT FOUND", transitionName));
			
			currentTransition.transform.gameObject.SetActive(true);
			currentTransition.StartFadeIn(fade_time);
			step = Step.FadeIn;
			steped = Step.FadeIn;
		}

		public bool IsFading()
		{
			// Reports false once _fadeIn has dropped the transition, so callers polling after a
			// fade-in see it as done.
			if(currentTransition != null)
			{
				return currentTransition.IsFading ();
			}
			return false;
		}

		public SceneTransition GetTransition(string transitionName)
		{
			// Children are found once by exact name, then served from the cache.
			if (transitions.ContainsKey (transitionName))
				return transitions [transitionName];
			Transform transitionTransform = transform.Find (transitionName);
			if (transitionTransform == null) {
				Debug.Log ("[" + transitionName + "]がありません");
				Debug.Assert(false, "Assert Failed!!");
			}
			GameObject child = transform.Find (transitionName).gameObject;
			DontDestroyOnLoad (child);
			transitions [transitionName] = child.GetComponent<SceneTransition>();
			return transitions [transitionName];
		}

		//--------------------------------------------
		//Private
		//--------------------------------------------

		private void _fadeOut()
		{
			if(currentTransition != null)
			{
				// Each frame advances the fade one step; the load and the return to Idle wait for
				// the frame where IsFading turns false.
				currentTransition.OnFadeOut();
				if(currentTransition.IsFading())
				{
					return;
				}
			}
			
			// Before any Load, and after a finished fade-in, the target is null or empty, so a plain
			// fade-out only covers the screen; the overlay stays active until the next FadeIn.
			if(!string.IsNullOrEmpty(targetSceneName))
			{
				_loadScene();
			}
			
			step = Step.Idle;
			steped = Step.Idle;
		}
		
		private void _loadScene()
		{
			Application.LoadLevel (targetSceneName);
		}
		
		private void _fadeIn()
		{
			if(currentTransition != null)
			{
				currentTransition.OnFadeIn();
				if(currentTransition.IsFading())
				{
					return;
				}
			}
			// Dropping the transition and the target here is what makes the next FadeOut a plain
			// cover unless Load sets a new target.
			currentTransition.SetActive(false);
			currentTransition = null;
			targetSceneName = string.Empty;
			step = Step.Idle;
			steped = Step.Idle;
		}
	}
}
