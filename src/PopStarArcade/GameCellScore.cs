using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PopStarArcade {

	/// <summary>
	/// Game cell score.
	/// </summary>
	public class GameCellScore : MonoBehaviour {
		public PSAScoreType scoreType;

		public UILabel labelScore;
		public GameCellScore masterScore;
		public Transform targetTransform;
		private UILabel mTargetLabel;
		public iTween.EaseType easeType = iTween.EaseType.easeOutQuart;
		public float moveDelay;

		public bool isMaster;
		[System.NonSerialized] public int popId;
		public AudioClip audioScore;

		public Vector3 targetPunchScale = new Vector3(0.3f, 0.3f, 0f);
		public float tafgetPunchTime = 0.2f;
		public float tweenTime = 1f;
		public float delayPop = 0.1f;
		public float moveTime = 1f;

		public float alphaStartTime = 0.5f;
		public float alphaTime = 0.2f;

		public float lastMoveUp = 150;
		public iTween.EaseType lastEaseType = iTween.EaseType.easeOutCirc;
		public Vector2 lastRangeX = new Vector2(-223, 223);
		public float lastDuration = 2;
		public float lastAlphaStartTime = 1;

		public static Dictionary<int, GameCellScore> masterScores = new Dictionary<int, GameCellScore>();
		public static HashSet<GameCellScore> instances = new HashSet<GameCellScore>();
		public static int instanceCount { get { return instances.Count; } }

		private int mScore;
		public int score {
			get { return mScore; }
			set {
				mScore = value;
				labelScore.text = mScore.ToString("N0");
				if(isMaster && gameObject.activeSelf) {
					iTween.PunchScale(gameObject, targetPunchScale, tafgetPunchTime);
				}
#if UNITY_EDITOR
				gameObject.name = labelScore.text;
#endif
			}
		}

		[System.NonSerialized] public PSACell popCell;

		private bool mInit;
		private bool mProcessed;
		private Vector3 mOriginPosition;
		private Vector3 mOriginScale;
		private TweenScale mTweenScale;
		private TweenPosition mTweenPosition;

		private GameCellScore mMasterScore;

		public static GameCellScore GetMasterScore(int popId, GameCellScore template) {
			GameCellScore score;
			if(masterScores.TryGetValue(popId, out score) && score != null) {
				return score;
			}
			score = NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Instantiate<GameCellScore>(template);
			score.gameObject.SetActive(false);
			score.popId = popId;
			if(masterScores.ContainsKey(popId)) {
				masterScores[popId] = score;
			} else {
				masterScores.Add(popId, score);
			}
			return score;
		}
		public static void RemoveMasterScore(int popId) {
			GameCellScore score;
			if(!masterScores.TryGetValue(popId, out score)) {
				return;
			}
			masterScores.Remove(popId);
			NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Return(score.gameObject);
		}
		public static void ClearInstances() {
			HashSet<GameCellScore> cache = new HashSet<GameCellScore>(instances);
			foreach(GameCellScore score in cache) {
				NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Return(score.gameObject);
			}
			instances.Clear();
		}

		void Awake() {
			if(labelScore == null) {
				labelScore = GetComponent<UILabel>();
			}
		}
		void Init() {
			if(!mInit) {
				mOriginPosition = transform.position;
				mOriginScale = transform.localScale;
				if(targetTransform != null) {
					mTargetLabel = targetTransform.GetComponent<UILabel>();
				} else {
					mTargetLabel = null;
				}
				mTweenScale = GetComponent<TweenScale>();
				mTweenPosition = GetComponent<TweenPosition>();
				mInit = true;
				mProcessed = false;
			}
		}
		void OnInstigator(object instigator) {
			Init();
			popCell = instigator as PSACell;
			if(popCell != null) {
				score = popCell.cellInfo.cellScore;
			}
			// for firework
			int star;
			if((instigator is UILabel) && int.TryParse((instigator as UILabel).text.Replace(",", string.Empty), out star)) {
				score = star;
			}
		}
		IEnumerator ProcessMove() {
			if(!isMaster) {
				if(moveDelay > 0) {
					yield return new WaitForSeconds(moveDelay);
				}
				if(targetTransform != null) {
					bool tween = GetComponent<iTween>() != null;
					iTween.Stop(gameObject);
					yield return null;
					iTween.MoveTo(gameObject, iTween.Hash("position", targetTransform.position, "time", moveTime, "easetype", easeType.ToString()));
					yield return null;
					if(GetComponent<iTween>() == null) {
						Logger.LogError("iTween ignored!!! - " + (tween ? "Exist" : "NotExist"));
					}
				}
				
				// 이펙트 이동과 함께 마스터 스코어 처리
				try {
					if(mTargetLabel != null) {
						float fontScale = (float)mTargetLabel.fontSize / (float)labelScore.fontSize;
						iTween.ScaleTo(gameObject, new Vector3(fontScale, fontScale, 1), moveTime);
					}
					
					if(masterScore != null) {
						mMasterScore = GetMasterScore(popCell.cellInfo.popId, masterScore);
						if(mMasterScore != null) {
							mMasterScore.score += popCell.cellInfo.cellScore;
							if(popCell.cellInfo.lastPop || popCell.cellInfo.popNumber > 8) {
								mMasterScore.gameObject.SetActive(true);
								if(popCell.cellInfo.lastPop) {
									mMasterScore.PlayLast(popCell.cellInfo.cell.transform.position);
								} else {
									iTween.Stop(mMasterScore.gameObject, "move");
									iTween.MoveTo(mMasterScore.gameObject, (base.transform.position * 2f / 3f), 0.1f);
								}
							}
						}
					}
				} catch(System.Exception e) {
					Logger.LogException(e);
					PSALogic.instance.gameFactors.AddScore(score, scoreType);
					NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Return(gameObject);
				}
				
				// 이펙트에 대한 알파 조절 완료
				yield return new WaitForSeconds(alphaStartTime);
				TweenColor.Begin(gameObject, alphaTime, new Color(1, 1, 1, 0));
				yield return new WaitForSeconds(alphaTime);

				// 스코어 합산 처리
				try {
					PSALogic.instance.gameFactors.AddScore(score, scoreType);
					if(mTargetLabel != null) {
						iTween.Stop(mTargetLabel.gameObject);
						mTargetLabel.transform.localScale = new Vector3(1, 1, 1);
						iTween.PunchScale(mTargetLabel.gameObject, targetPunchScale, tafgetPunchTime);
					}
					if(audioScore != null) {
						NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioScore, NorneFen.FX.SoundType.FX);
					}
					mScore = 0;
					mInit = false;
					mProcessed = true;
					NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Return(gameObject);
				} catch(System.Exception e) {
					Logger.LogException(e);
					PSALogic.instance.gameFactors.AddScore(score, scoreType);
					NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Return(gameObject);
				}
			}
		}

		void OnEnable() {
			mInit = false;
			Init();
			labelScore.alpha = 1;
			transform.localScale = new Vector3(1, 1, 1);
			if(!isMaster) {
				instances.Add(this);
			}
	
			StopAllCoroutines();
			StartCoroutine(ProcessMove());
		}
		void OnDisable() {
			if(!Application.isPlaying) {
				return;
			}
			if(!isMaster) {
				instances.Remove(this);
				if(!mProcessed) {
					Logger.LogException(
						new System.Exception("GameCellScore.OnDisable() exception : not applied score to factor !!!"));
				}
			}
	
			iTween.Stop(gameObject);
			if(GameFXManager.instance != null && instanceCount == 0) {
				GameFXManager.instance.StartCoroutine(GameFXManager.instance.ProcessClearStage(false));
			}
			StopAllCoroutines();
		}

		public void PlayLast(Vector3 position) {
			StartCoroutine(ProcessLastPop(position));
		}
		IEnumerator ProcessLastPop(Vector3 position) {
			float z = transform.localPosition.z;
			transform.position = position;
			Vector3 localPosition = transform.localPosition;
			localPosition.z = z;
			localPosition.x = Mathf.Clamp(localPosition.x, lastRangeX.x, lastRangeX.y);
			transform.localPosition = localPosition;
			
			if(mTweenPosition != null) {
				mTweenPosition.from = localPosition;
				mTweenPosition.to = localPosition + (Vector3.up * lastMoveUp);
				mTweenPosition.duration = lastDuration;
				mTweenPosition.ResetToBeginning();
				mTweenPosition.enabled = true;
			}
			
			if(mTweenScale != null) {
				mTweenScale.duration = lastDuration;
				mTweenScale.ResetToBeginning();
				mTweenScale.enabled = true;
			}
			
			// last cell particle 많이 올라간 다음 starttime되면 발동
			yield return new WaitForSeconds(lastAlphaStartTime);
			
			float alphaDuration = lastDuration - lastAlphaStartTime;
			TweenColor.Begin(gameObject, alphaDuration, new Color(1, 1, 1, 0));
			yield return new WaitForSeconds(alphaDuration);
			
			if(mTweenPosition != null) {
				mTweenPosition.enabled = false;
			}
			if(mTweenScale != null) {
				mTweenScale.enabled = false;
			}
			
			// init
			mScore = 0;
			mInit = false;
			RemoveMasterScore(popId);
		}
	}
}
