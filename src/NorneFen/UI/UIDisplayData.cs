/*
 * Observer that renders one named DataContainer value into whichever NGUI widgets it finds. Awake
 * records each widget's starting state, Start registers for updates, and Update can poll the
 * container on a timer. OnUpdateData unwraps the value, writes it to widgets according to its
 * runtime type, then reformats numeric label text by displayType. A null value restores the
 * recorded state.
 */
using UnityEngine;
using System;
using System.Collections;

namespace NorneFen.UI
{
	//--------------------------------------------------
	[AddComponentMenu("NorneFen/UI/UIDisplayData")]
	public class UIDisplayData : MonoBehaviour, IDataObserver
	{
		public enum DisplayType
		{
			Normal,
			Distance,
			DistanceWithUnit,
			DistanceWithSignUnit,
			NumericWithSign,
			Speed,
			Ordinal,
			Par,
			VectorLength,
			TextureWithURL,
			DictionaryValue,
			SpriteName,
			Localized,
			DataStorageValue,
			
			Max,
		}
		
		/// <summary>
		/// Shared by every instance: isYard converts distances to yards, and with useMeterOnly off,
		/// small metre values switch to cm or mm.
		/// </summary>
		public static bool isYard = false;
		public static bool useMeterOnly = true;
		public bool debug;
		
		public UILabel labelData;
		public UIProgressBar progressData;
		public UISpriteGauge gaugeData;
		public UISpritePages pagesData;
		public UISprite spriteData;
		public UITexture textureData;
		public UIToggle toggleData;
		
		/// <summary>
		/// A negative updateTime turns polling off; otherwise the container is asked to refresh
		/// dataName every updateTime seconds.
		/// </summary>
		public float updateTime = -1.0f;
		private float mElapsedTime;
		
		/// <summary>
		/// Numeric values map to progress and gauge fill as (value + numericOffset - x) / (y - x).
		/// For example, 30 with range (0, 60) gives 0.5.
		/// </summary>
		public Vector2 sliderRange = new Vector2(0.0f, 1.0f);
		public double numericOffset = 0.0;
		public string numericFormat = "N0";
		public string dictionaryKey;
		public string hideValue = string.Empty;
		public DataContainer dataContainer;
		public DisplayType displayType = DisplayType.Normal;
		
		[HideInInspector]
		public string dataName;
		
		/// <summary>
		/// Starting widget states, captured in Awake and restored by ResetData.
		/// </summary>
		protected string mInitLabelData;
		protected float mInitSliderData;
		protected float mInitGaugeData;
		protected int mInitPagesData;
		protected string mInitSpriteData;
		protected Texture mInitTextureData;
		protected bool mInitToggleData;
		
		//--------------------------------------------------
		public static string GetDistanceWithUnit(double distance, string format)
		{
			// Yards take precedence over the metric switch. The mm and cm cases test the absolute
			// value, so -0.005 becomes -5 mm, 0.05 becomes 5 cm and 0.5 stays 0.5 m.
			string unit = " m";
			if (isYard == true)
			{
				unit = " yd";
				distance = distance * 1.0936130285263062;
			}
			else if (useMeterOnly == false)
			{
				// yd cm mm
				if (Mathf.Abs((float)distance) < 0.01f)
				{
					// m -> mm
					unit = " mm";
					distance = distance * 1000;
				}
				else if (Mathf.Abs((float)distance) < 0.1f)
				{
					// m -> cm
					unit = " cm";
					distance = distance * 100;
				}
			}
			return distance.ToString(format) + unit;
		}
		
		//////////////////////////////////////////////////
		public static string ToString(double val, DisplayType display, int digitLength, int fixedLength)
		{
			string format = "0";
			
			// integerLength counts the digits before the decimal point; for example, 123.456 gives
			// 3.
			int integerLength = (int)Mathf.Log10(Mathf.Abs((float)val)) + 1;
			
			float multiplier1 = Mathf.Pow(10, digitLength-integerLength);
			
			// Values of magnitude 1 or more are rounded to digitLength significant digits, and
			// fixedLength is capped by the digits left over. For example, 123.456 with digitLength
			// 4 and fixedLength 3 rounds to 123.5 with format 0.0. Smaller values keep fixedLength
			// unchanged.
			if (Mathf.Abs((float)val) >= 1.0f)
			{
				val = Mathf.RoundToInt((float)val * multiplier1) / multiplier1;
				fixedLength = Mathf.Min(fixedLength, digitLength-integerLength);
			}
			if (fixedLength > 0)
			{
				format += ".";
				for (int i = 0; i < fixedLength; i++) format += "0";
			}
			
			return ToString(val, display, format);
		}
		
		//////////////////////////////////////////////////
		public static string ToString(double val, DisplayType display, string format)
		{
			switch (display)
			{
			case DisplayType.Distance:
				if (isYard == true)
				{
					val = val * 1.0936130285263062;
				}
				return val.ToString(format);
				
			case DisplayType.DistanceWithUnit:
				return GetDistanceWithUnit(val, format);
				
			case DisplayType.DistanceWithSignUnit:
			{
				// Only strictly positive values gain a plus sign; negatives keep their own minus
				// and zero gets no sign.
				string sign = (val > 0) ? "+" : string.Empty;
				return sign + GetDistanceWithUnit(val, format);
			}
				
			case DisplayType.NumericWithSign:
			{
				string sign = (val > 0) ? "+" : string.Empty;
				return sign + val.ToString(format);
			}
				
			case DisplayType.Ordinal:
				// Only exactly 1, 2 and 3 get special suffixes; every other value, 11 and 22
				// included, gets th.
				if (val == 1) return "1st";
				if (val == 2) return "2nd";
				if (val == 3) return "3rd";
				return val.ToString(format) + "th";
				
			case DisplayType.Speed:
				return val.ToString(format) + "m/s";
				
			case DisplayType.Par:
				return "Par" + val.ToString(format);
				
			default:
			case DisplayType.Normal:
				break;
			}
			return val.ToString(format);
		}
		
		//--------------------------------------------------
		protected virtual void Awake()
		{
			// Widgets left unassigned are looked up on this object, and each found widget's
			// current value is saved as its reset state.
			if (labelData == null) labelData = GetComponent<UILabel>();
			if (labelData != null) mInitLabelData = labelData.text;
			
			if (progressData == null) progressData = GetComponent<UIProgressBar>();
			if (progressData != null) mInitSliderData = progressData.value;
			
			if (gaugeData == null) gaugeData = GetComponent<UISpriteGauge>();
			if (gaugeData != null) mInitGaugeData = gaugeData.value;
			
			if (pagesData == null) pagesData = GetComponent<UISpritePages>();
			if (pagesData != null) mInitPagesData = pagesData.value;
			
			if (spriteData == null) spriteData = GetComponent<UISprite>();
			if (spriteData != null) mInitSpriteData = spriteData.spriteName;
			
			if (textureData == null) textureData = GetComponent<UITexture>();
			if (textureData != null) mInitTextureData = textureData.mainTexture;
			
			if (toggleData == null) toggleData = GetComponent<UIToggle>();
			if (toggleData != null) mInitToggleData = toggleData.value;
		}
		
		//--------------------------------------------------
		protected virtual void Start()
		{
			try
			{
				// Registration needs both a container and a non-empty name. A failure is logged
				// with the object's hierarchy path instead of being thrown.
				if (dataContainer != null && (string.IsNullOrEmpty(dataName) == false))
				{
					dataContainer.RegisterObserver(dataName, this);
				}
			}
			catch (Exception)
			{
				Logger.LogError ("UIDisplayData.Start() error : can't register observer '" + NGUITools.GetHierarchy(this.gameObject) + "' !!!");
			}
		}
		
		//--------------------------------------------------
		protected virtual void OnDestroy()
		{
			if (ManagerBase<DataManager>.instance != null)
			{
				ManagerBase<DataManager>.instance.UnregisterObserver(this);
			}
			
			// Only TextureWithURL instances can have started a load through UIManager, so only
			// they cancel one.
			if (ManagerBase<UIManager>.instance != null && textureData != null && displayType == DisplayType.TextureWithURL)
			{
				ManagerBase<UIManager>.instance.CancelLoadTexture(textureData);
			}
		}
		
		//--------------------------------------------------
		protected virtual void Update()
		{
			if (dataContainer == null || updateTime < 0.0f) return;
			
			mElapsedTime += Time.deltaTime;
			// The modulo keeps the overshoot: with updateTime 0.5 and 0.7 elapsed, the refresh
			// fires and 0.2 carries into the next interval.
			if (mElapsedTime < updateTime) return;
			mElapsedTime = mElapsedTime % updateTime;
			
			dataContainer.UpdateData(dataName);
		}
		
		//--------------------------------------------------
		public void ResetData()
		{
			// object setting
			if (labelData != null) labelData.text = mInitLabelData;
			if (progressData != null) progressData.value = mInitSliderData;
			if (gaugeData != null) gaugeData.value = mInitGaugeData;
			if (pagesData != null) pagesData.value = mInitPagesData;
			if (spriteData != null) spriteData.spriteName = mInitSpriteData;
			if (textureData != null) textureData.mainTexture = mInitTextureData;
			if (toggleData != null) toggleData.value = mInitToggleData;
		}
		
		//--------------------------------------------------
		public void OnUpdateData (IDataContainer container, string dataName, System.Object dataValue, Type dataType)
		{
			try
			{
				if (Application.isPlaying == false) return;
				if (debug == true) Logger.Log("UIDisplayData.OnUpdateData : '" + dataName + "' - '" + ((dataValue == null) ? "null" : dataValue.ToString()) + "'");
				
				// A null value resets every widget to its Awake state instead of showing empty
				// content.
				if (dataValue == null)
				{
					ResetData();
					return;
				}
				
				// special process
				// use dictionary
				if (string.IsNullOrEmpty(dictionaryKey) == false)
				{
					// When dictionaryKey is set, the value must be a dictionary containing that
					// key; otherwise the update is dropped after logging. The entry's runtime type
					// then replaces dataType.
					var dict = ((dataValue as System.Collections.IDictionary));
					if (dict == null)
					{
						Logger.LogError ("UIDisplayData.OnUpdateData() error : '" + dataName + "' Data is not IDictionary !!!");
						return;
					}
					if (dict.Contains(dictionaryKey) == false)
					{
						Logger.LogWarning ("UIDisplayData.OnUpdateData() warning : '" + dataName + "' Dictionary has no key '" + dictionaryKey + "' !!!");
						return;
					}
					dataValue = dict[dictionaryKey];
					dataType = dataValue.GetType();
				}
				
				// DataStorageValue display unwraps the parsed payload and continues with that
				// payload's runtime type.
				if (displayType == DisplayType.DataStorageValue)
				{
					if ((dataValue is DataStorageValue) == false)
					{
						Logger.LogError ("UIDisplayData.OnUpdateData() error : '" + dataName + "' Data is not IDictionary !!!");
						return;
					}
					var parsedValue = (DataStorageValue)dataValue;
					dataValue = parsedValue.parsed;
					dataType = dataValue.GetType();
				}
				
				// use vector length
				if (displayType == DisplayType.VectorLength)
				{
					// VectorLength accepts only Vector3 and replaces it with its float magnitude,
					// which then flows through the float branch.
					if (dataType != typeof(Vector3))
					{
						Logger.LogError ("UIDisplayData.OnUpdateData() error : '" + dataName + "' Data is not Vector3 !!!");
						return;
					}
					dataValue = ((Vector3)dataValue).magnitude;
					dataType = dataValue.GetType();
				}
				
				// Localized display treats a string value as a lookup key and shows the localized
				// text; dataType stays string.
				if (displayType == DisplayType.Localized && dataType == typeof(string))
				{
					dataValue = LocalizationManager.instance.Get((string)dataValue);
				}

				// data check
				if (dataType == typeof(bool) && toggleData != null)
				{
					// A bool also falls into the final else branch below, so any label shows its
					// text form as well.
					toggleData.value = (bool)dataValue;
				}
				
				// Each numeric branch adds numericOffset, formats the label with numericFormat,
				// maps the sum into sliderRange for the progress bar and gauge, and truncates it
				// to an int page index.
				if (dataType == typeof(int))
				{
					if (labelData != null) labelData.text = ((int)dataValue + numericOffset).ToString(numericFormat);
					if (progressData != null) progressData.value = (float)(((int)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (gaugeData != null) gaugeData.value = (float)(((int)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (pagesData != null) pagesData.value = (int)((int)dataValue + numericOffset);
				}
				else if (dataType == typeof(long))
				{
					if (labelData != null) labelData.text = ((long)dataValue + numericOffset).ToString(numericFormat);
					if (progressData != null) progressData.value = (float)(((long)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (gaugeData != null) gaugeData.value = (float)(((long)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (pagesData != null) pagesData.value = (int)((long)dataValue + numericOffset);
				}
				else if (dataType == typeof(float))
				{
					if (labelData != null) labelData.text = ((float)dataValue + numericOffset).ToString(numericFormat);
					if (progressData != null) progressData.value = (float)(((float)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (gaugeData != null) gaugeData.value = (float)(((float)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (pagesData != null) pagesData.value = (int)((float)dataValue + numericOffset);
				}
				else if (dataType == typeof(double))
				{
					if (labelData != null) labelData.text = ((double)dataValue + numericOffset).ToString(numericFormat);
					if (progressData != null) progressData.value = (float)(((double)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (gaugeData != null) gaugeData.value = (float)(((double)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					if (pagesData != null) pagesData.value = (int)((double)dataValue + numericOffset);
				}
				else if (dataType.IsSubclassOf(typeof(Texture)))
				{
					// IsSubclassOf excludes the Texture type itself, so only derived texture types
					// reach this branch.
					if (textureData != null) textureData.mainTexture = (Texture)dataValue;
				}
				else
				{
					// Any other type is shown as text, and depending on displayType its string
					// form may also serve as a texture URL or a sprite name.
					if (labelData != null) labelData.text = dataValue.ToString();
					if (textureData != null && displayType == DisplayType.TextureWithURL) ManagerBase<UIManager>.instance.LoadTexture(dataValue.ToString(), textureData);
					if (spriteData != null && displayType == DisplayType.SpriteName) spriteData.spriteName = dataValue.ToString();
				}
				
				double outValue = 0;
				// This is a second pass: when displayType is not Normal and the label text parses
				// as a number, the text is reformatted. For example, int 12 with Ordinal first
				// shows 12, which becomes 12th.
				if (labelData != null && displayType != DisplayType.Normal && double.TryParse(labelData.text, out outValue))
				{
					labelData.text = ToString(outValue, displayType, numericFormat);
				}
				
				// This check runs last, after all formatting, so hideValue must match the final
				// displayed text to blank the label.
				if (labelData != null && labelData.text == hideValue) labelData.text = string.Empty;
			}
			catch (Exception e)
			{
				// Any exception is wrapped with the object's hierarchy path and logged, so it does
				// not propagate to the caller.
				Logger.LogException(new Exception ("UIDisplayData.OnUpdateData() error : '" + NGUITools.GetHierarchy(this.gameObject) + "' / '" + e.ToString() + "' !!!"));
			}
		}
		
	}
}
