/*
 * Runs UpdateTime on each registered TimerData every frame and periodically resets the shared
 * Clock from a server time. Awake chooses the time URL. Depending on systemTimeOnDummyClient, it
 * either starts the sync loop at once or waits for the network client type to change away from
 * "Dummy".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen.Network;

namespace NorneFen {
	public class TimerManager : ManagerBase<TimerManager> {
		/// <summary>
		/// Replaced in Awake when the NVP server is used. While it is empty, ProcessSetTime ends at
		/// once.
		/// </summary>
		public string setTimeURL;
		public bool systemTimeOnDummyClient = true;
		public bool useNVPServer = true;
		/// <summary>
		/// Minutes between requests; 10 waits 600 seconds.
		/// </summary>
		public int setTimeMinutes = 10;

		protected HashSet<TimerData> mTimers = new HashSet<TimerData>();
		
		protected override void Awake() {
			ClientNVP csCliNVP = ManagerLogic<NetworkManager, ClientStatus>.instance.GetComponent<ClientNVP>();
			if (useNVPServer && csCliNVP) {
				setTimeURL = GameConfig.gameUrl + "/systemtime";
			}
			if (systemTimeOnDummyClient) {
				ManagerLogic<NetworkManager, ClientStatus>.instance.onChangedClientType.Add(OnChangedClientType);
			} else if (ManagerLogic<NetworkManager, ClientStatus>.instance.clientType != "Dummy") {
				StartCoroutine(ProcessSetTime());
			}
			base.Awake();
		}

		protected virtual void OnDestroy() {
			if (ManagerLogic<NetworkManager, ClientStatus>.instance) {
				ManagerLogic<NetworkManager, ClientStatus>.instance.onChangedClientType.Remove(OnChangedClientType);
			}
		}
		
		void OnChangedClientType() {
			if (ManagerLogic<NetworkManager, ClientStatus>.instance.clientType != "Dummy") {
				// Stopping first keeps a single sync loop running after repeated type changes.
				StopAllCoroutines();
				StartCoroutine(ProcessSetTime());
			}
		}
		
		public void RegisterTimer(TimerData timer) {
			if (!mTimers.Contains(timer)) {
				mTimers.Add(timer);
			}
		}
		
		public void UnregisterTimer(TimerData timer) {
			mTimers.Remove(timer);
		}
		
		protected virtual void Update() {
			// A timer may be unregistered from inside its own notify callback, so the set is
			// enumerated through a copy.
			foreach (TimerData timer in new List<TimerData>(mTimers)) {
				// The Contains check skips timers unregistered earlier in this same pass.
				if (timer != null && mTimers.Contains(timer)) {
					timer.UpdateTime();
				}
			}
		}

		IEnumerator ProcessSetTime() {
			if (string.IsNullOrEmpty(setTimeURL)) { yield break; }
			Logger.Log("setTimeURL:" + setTimeURL);
			while (true) {
				using (WWW www = new WWW(setTimeURL)) {
					yield return www;
					DateTime utcTime;
					// Quotes are stripped so that a quoted response parses. A failed parse leaves
					// the Clock unchanged until the next request.
					if (DateTime.TryParse(www.text.Replace("\"", string.Empty), out utcTime)) {
						// ToUniversalTime treats a parsed value without a zone marker as local
						// time.
						Clock.Init(utcTime.ToUniversalTime());
					}
				}
				yield return new WaitForSeconds(setTimeMinutes * 60);
			}
		}
	}
}
