using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class Receiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		public Transform child;
		public GameObject outside;
		private void Hit() { got.Add("Hit()"); }
		private void Hit(float damage) { got.Add("Hit(float)"); }
		private void Hit(string what) { got.Add("Hit(string)"); }
		private void Ping() { got.Add("Ping"); }
		public IEnumerator Later() { yield return new WaitForSeconds(1); got.Add("Later"); }
		private void Invoked() { got.Add("Invoked"); }
	}

	public class EngineRulesTests
	{
		[Fact]
		public void SendMessagePicksTheOverloadByArgumentAndReportsMissingReceivers()
		{
			Run.Scene("Empty");
			Receiver r = Scenes.Obj("r").Add<Receiver>();
			Run.Output();
			r.gameObject.SendMessage("Hit", 2f);
			r.gameObject.SendMessage("Hit", "head");
			r.gameObject.SendMessage("Ping", 5);
			Assert.Equal(new[] { "Hit(float)", "Hit(string)", "Ping" }, r.got);
			r.gameObject.SendMessage("Nobody", 1, SendMessageOptions.DontRequireReceiver);
			Assert.Equal("", Run.Output());
			r.gameObject.SendMessage("Nobody");
			Assert.Contains("ERROR: SendMessage Nobody has no receiver!", Run.Output());
			r.enabled = false;
			r.gameObject.SendMessage("Ping", null, SendMessageOptions.DontRequireReceiver);
			r.enabled = true;
			r.gameObject.SetActive(false);
			r.gameObject.SendMessage("Ping");
			Assert.Equal(3, r.got.Count);
		}

		[Fact]
		public void InstantiateCopiesTheHierarchyAndPointsInnerReferencesAtTheCopy()
		{
			Run.Scene("Empty");
			GameObject outside = Scenes.Obj("outside");
			GameObject prefab = Scenes.Prefab("enemy");
			prefab.tag = "Enemy";
			Receiver r = prefab.Add<Receiver>(x => { x.outside = outside; x.child = Scenes.Obj("gun", prefab).transform; });
			GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab);
			Receiver c = copy.GetComponent<Receiver>();
			Assert.Equal("enemy(Clone)", copy.name);
			Assert.Same(copy.transform.Find("gun"), c.child);
			Assert.NotSame(r.child, c.child);
			Assert.Same(outside, c.outside);
			Assert.Same(copy, GameObject.FindGameObjectWithTag("Enemy"));
			Assert.False(((GameObject)UnityEngine.Object.Instantiate(Scenes.Obj("off").Inactive())).activeSelf);
			Assert.Throws<ArgumentException>(() => UnityEngine.Object.Instantiate(null));
		}

		[Fact]
		public void CoroutinesAndInvokeWaitInGameTimeWhichStopsAtTimeScaleZero()
		{
			Run.Scene("Empty");
			Receiver r = Scenes.Obj("r").Add<Receiver>();
			r.StartCoroutine(r.Later());
			r.Invoke("Invoked", 1);
			Time.timeScale = 0;
			float real = Time.realtimeSinceStartup;
			Run.Input("wait 2");
			Assert.Empty(r.got);
			Assert.True(Time.realtimeSinceStartup - real > 1.9f);
			Time.timeScale = 1;
			Run.Input("wait 0.9");
			Assert.Empty(r.got);
			Run.Input("wait 0.2");
			Assert.Equal(new[] { "Invoked", "Later" }, r.got);
		}

		[Fact]
		public void RaycastHitsTheNearestColliderOnTheMaskAndNotOneItStartsIn()
		{
			Run.Scene("Empty");
			GameObject near = Scenes.Obj("near");
			near.Add<BoxCollider>();
			near.transform.position = new Vector3(0, 0, 5);
			near.layer = 8;
			GameObject far = Scenes.Obj("far");
			far.Add<CapsuleCollider>();
			far.transform.position = new Vector3(0, 0, 10);
			Scenes.Obj("around").Add<BoxCollider>();
			RaycastHit hit;
			Assert.True(Physics.Raycast(new Ray(new Vector3(), Vector3.forward), out hit));
			Assert.Equal("near", hit.collider.name);
			Assert.Equal(4.5f, hit.distance, 3);
			Assert.True(Physics.Raycast(new Ray(new Vector3(), Vector3.forward), out hit, 100, ~(1 << 8)));
			Assert.Equal("far", hit.collider.name);
			Assert.Equal(9.5f, hit.distance, 3);
			Assert.False(Physics.Raycast(new Vector3(), Vector3.forward, out hit, 4));
		}

		[Fact]
		public void PlayerPrefsSurviveARestartThroughTheirFile()
		{
			Run.Scene("Empty");
			PlayerPrefs.SetInt("LevelPart", 2);
			PlayerPrefs.SetFloat("SoundVolume", 0.25f);
			PlayerPrefs.SetString("Name", "a b");
			PlayerPrefs.Save();
			PlayerPrefs.DeleteKey("LevelPart");
			PlayerPrefs.Load();
			Assert.Equal(2, PlayerPrefs.GetInt("LevelPart", 1));
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("SoundVolume", 1));
			Assert.Equal("a b", PlayerPrefs.GetString("Name", ""));
			Assert.Equal(7, PlayerPrefs.GetInt("Missing", 7));
		}
	}
}
