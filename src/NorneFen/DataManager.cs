using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NorneFen
{
	public class DataManager : ManagerBase<DataManager>
	{
		#region Class

		public class DataItem
		{
			public string				dataName		;
			public DataClass			parentClass		;
			public Type					dataType		;
			public PropertyInfo			propertyInfo	;
			public FieldInfo			fieldInfo		;

			public DataItem()
			{
			}

			public object GetValue( IDataContainer container )
			{
				return fieldInfo != null ? fieldInfo.GetValue( container ) : propertyInfo.GetValue( container, null );
			}
		}

		public class DataClass
		{
			public Type						dataType	;		// data type of class
			public Dictionary<string, DataItem> dataItems;		// all data items of class
			public Dictionary<string, SubClass> subClasses;		// subclasses ( container type raw or child raws ) of class
			public string[]					dataNames	;		// all data items names

			public DataClass()
			{
				dataItems	=	new Dictionary<string, DataItem>()	;
				subClasses	=	new Dictionary<string, SubClass>()	;
			}
		}

		public class SubClass
		{
			public string				dataName	;				// name of subclass
			public DataClass			parentClass	;				// parent class of subclass
			public DataClass			dataClass	;				// data class of subclass
			public PropertyInfo			propertyInfo;			// propery info ( if subclass is property of data container )
			public FieldInfo			fieldInfo	;				// field info ( if subclass is field of data container )

			public SubClass()
			{
			}

			public object GetValue( IDataContainer container )
			{
				return fieldInfo != null ? fieldInfo.GetValue( container ) : propertyInfo.GetValue( container, null );
			}
		}

		public class DataObservingItem
		{
			public IDataObserver		observer		;
			public IDataContainer		container		;
			public DataItem				dataItem		;
			public string				dataName		;
			
			public DataObservingItem()
			{
			}
		}

		public class DataObserving
		{
			public DataItem				dataItem		;
			public List<DataObservingItem> items		;
			
			public DataObserving()
			{
				items						=	new List<DataObservingItem>()	;
			}
		}

		public class DataObserver
		{
			public IDataObserver		observer	;
			public List<DataObservingItem> items	;

			public DataObserver()
			{
				items						=	new List<DataObservingItem>()	;
			}
		}
		#endregion
		
		#region Members

		protected Dictionary< Type, DataClass >					mDataClasses	=	new Dictionary< Type, DataClass >()				;
		protected Dictionary< DataItem, DataObserving >			mDataObserving	=	new Dictionary< DataItem, DataObserving >()		;
		protected Dictionary< IDataObserver, DataObserver >		mDataObservers	=	new Dictionary< IDataObserver, DataObserver >()	;
		protected Dictionary< IDataContainer,
			IDataContainer >		mReplacements	=	new Dictionary<IDataContainer, IDataContainer>();
		
		#endregion

		#region Class Functions

		/// <summary>
		/// Get data class of container
		/// </summary>
		/// <param name="container"></param>
		/// <returns></returns>
		public DataClass GetDataClass( IDataContainer container )
		{
			return GetDataClass( container.GetType() );
		}

		/// <summary>
		/// Get data class of container type, if not exists, then creates data class of container type and returns
		/// </summary>
		/// <param name="containerType"></param>
		/// <returns></returns>
		public DataClass GetDataClass( Type containerType )
		{
			DataClass dataClass;
			if( !mDataClasses.TryGetValue( containerType, out dataClass ) )
				dataClass				=	SetupDataClass( containerType )	;
			return dataClass;
		}
		#endregion

		#region Container Functions

		/// <summary>
		/// Get data of container
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <returns></returns>
		private object GetData( IDataContainer container, string dataName )
		{
			// Get exact container by data path
			if( !GetDataContainer( ref container, ref dataName, GetDataClass( container ) ) )
				return null;

			// Get data item of container
			DataClass dataClass		=	GetDataClass( container )					;
			DataItem dataItem;
			// A name that resolves to no item after path resolution throws instead of returning
			// null.
			if( !dataClass.dataItems.TryGetValue( dataName, out dataItem ) )
				throw new Exception( "DataManager.GetData() error : data '" + dataName + "' doesn't exist in container '" + container.GetType().ToString() + "' !!!" );

			return dataItem.GetValue( container );
		}

		/// <summary>
		/// Get exact container by data name and undermost data class
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <param name="dataClass"></param>
		/// <returns></returns>
		public bool GetDataContainer( ref IDataContainer container, ref string dataName, DataClass dataClass )
		{
			IDataContainer replacement;
			// A replacement registered for the container is used in its place before the path is
			// walked.
			if( mReplacements.TryGetValue( container, out replacement ) )
				container			=	replacement							;

			// If data name doesn't contains "sub class path", then returns
			int subClassCutoff		=	dataName.IndexOf( "." )				;
			// A name without a dot refers to an item of the container itself.
			if( subClassCutoff == -1 )
				return true;

			// Get sub class name
			string subClassName		=	dataName.Substring( 0, subClassCutoff )			;
			dataName				=	dataName.Substring( subClassCutoff + 1 )		;
			SubClass subClass;
			if( !dataClass.subClasses.TryGetValue( subClassName, out subClass ) )
				return false;

			// Steps into the nested container value; a missing subclass name or a null or
			// non-container value ends resolution with false.
			container				=	subClass.GetValue( container ) as IDataContainer	;
			if( container == null )
				return false;
			
			return GetDataContainer( ref container, ref dataName, subClass.dataClass )		;
		}
		#endregion

		#region DataClass Functions

		/// <summary>
		/// Setup data class by type
		/// </summary>
		/// <param name="classType"></param>
		/// <returns></returns>
		public DataClass SetupDataClass( Type classType )
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			DataClass dataClass		=	new DataClass()				;
			Type baseType			=	classType.BaseType			;
			// Base class items are copied first so this type's own members, added with overwrite
			// on, replace inherited ones of the same name.
			if( baseType != null && baseType.GetInterface( "IDataContainer" ) != null )
			{
				DataClass baseDataClass = GetDataClass( baseType )	;
				foreach( KeyValuePair<string, DataItem> item in baseDataClass.dataItems )
					dataClass.dataItems.Add( item.Key, item.Value )	;
				foreach( KeyValuePair<string, SubClass> item in baseDataClass.subClasses )
					dataClass.subClasses.Add( item.Key, item.Value );
			}

			// Regist about data class of type
			if( mDataClasses.ContainsKey( classType ) )
				mDataClasses[ classType ]	=	dataClass				;
			else
				mDataClasses.Add( classType, dataClass );
			dataClass.dataType		=	classType						;

			// Get all fields of class
			FieldInfo[] fieldInfos	=	classType.GetFields( flags )	;
			foreach( FieldInfo fieldInfo in fieldInfos )
			{
				object[] observables		=	fieldInfo.GetCustomAttributes( typeof( DataObservable ), true );
				// A DataObservable attribute whose flag is false always excludes the member, even
				// a container-typed one.
				if( observables != null && observables.Length > 0 && !( observables[ 0 ] as DataObservable ).observable )
					continue;

				// Members are kept if their type is a data container or they carry the
				// DataObservable attribute.
				if( !typeof(IDataContainer).IsAssignableFrom( fieldInfo.FieldType ) && ( observables == null || observables.Length == 0 ) )
					continue;

				AddDataItem( fieldInfo.Name, fieldInfo, null, dataClass, true )		;
			}

			// Get all propertys of class
			PropertyInfo[] propertyInfos	=	classType.GetProperties( flags )	;
			foreach( PropertyInfo propertyInfo in propertyInfos )
			{
				object[] observables		=	propertyInfo.GetCustomAttributes( typeof( DataObservable ), true );
				if( observables != null && observables.Length > 0 && !( observables[ 0 ] as DataObservable ).observable )
					continue;

				if( !typeof(IDataContainer).IsAssignableFrom( propertyInfo.PropertyType ) && ( observables == null || observables.Length == 0 ) )
					continue;

				AddDataItem( propertyInfo.Name, null, propertyInfo, dataClass, true );
			}

			// Setup user custom data class ( optional )
			SetupCustomDataClass( dataClass );
			
			// Register sub-class data items
			foreach( KeyValuePair< string, SubClass > pair in dataClass.subClasses )
			{
				// Subclasses copied from the base class already had their child items flattened
				// into the base, which were copied above; only subclasses declared on this type
				// are expanded here.
				if( pair.Value.parentClass != dataClass )
					continue;
				foreach( KeyValuePair< string, DataItem > child in pair.Value.dataClass.dataItems )
				{
					// Nested items are exposed under dotted names such as "child.hp" and reuse the
					// child's DataItem objects.
					if( dataClass.dataItems.ContainsKey( pair.Key + "." + child.Key ) )
						Logger.LogError( "DataManager.SetupClass() error : duplicate key exists '" + pair.Key + "." + child.Key + "' !!!" );
					else
						dataClass.dataItems.Add( pair.Key + "." + child.Key, child.Value );
				}
			}

			// Convert to array
			List<string> dataNames	=	new List<string>()			;
			foreach( KeyValuePair< string, DataItem > pair in dataClass.dataItems )
				dataNames.Add( pair.Key )							;
			dataClass.dataNames		=	dataNames.ToArray()				;

			return dataClass;
		}

		/// <summary>
		/// Invoke static SetupCustomData()
		/// </summary>
		/// <param name="dataClass"></param>
		private void SetupCustomDataClass( DataClass dataClass )
		{
			// A public SetupCustomData method on the data type, if present, is invoked with no
			// instance, so it is expected to be static and take the DataClass.
			MethodInfo methodInfo	=	dataClass.dataType.GetMethod( "SetupCustomData" )	;
			if( methodInfo != null )
				methodInfo.Invoke( null, new object[] { dataClass } );
		}

		/// <summary>
		/// Add data item
		/// </summary>
		/// <param name="dataName"></param>
		/// <param name="fieldInfo"></param>
		/// <param name="propertyInfo"></param>
		/// <param name="dataClass"></param>
		/// <param name="overwrite"></param>
		public void AddDataItem( string dataName, FieldInfo fieldInfo, PropertyInfo propertyInfo, DataClass dataClass, bool overwrite )
		{
			Type dataItemType			=	null;
			if( fieldInfo != null )
				dataItemType			=	fieldInfo.FieldType	;
			else
				dataItemType			=	propertyInfo.PropertyType		;
			
			// Never set reflection self referencing
			if( dataClass.dataType == dataItemType )
				return;

			// Never set excluded
			object[] excludedAttributes	=	fieldInfo != null ? fieldInfo.GetCustomAttributes( typeof( DataObservable ), true ) : propertyInfo.GetCustomAttributes( typeof( DataObservable ), true );
			if( excludedAttributes != null && excludedAttributes.Length > 0 && !( excludedAttributes[ 0 ] as DataObservable ).observable )
				return;
			
			// Never set unity resource class
			if( dataItemType.IsSubclassOf( typeof( MonoBehaviour ) ) )
			{
				if( excludedAttributes == null || excludedAttributes.Length == 0 )
					return;
			}
			
			// Is sub class
			if( typeof( IDataContainer ).IsAssignableFrom( dataItemType ) )
			{
				SubClass subClass;
				if( dataClass.subClasses.TryGetValue( dataName, out subClass ) )
				{
					// Without overwrite an existing entry is left as it is; with it a fresh object
					// replaces it so the shared base entry is not changed.
					if( overwrite )
					{
						subClass			=	new SubClass()							;
						dataClass.subClasses[ dataName ]	=	subClass				;
					}
				}
				else
				{
					subClass				=	new SubClass()							;
					dataClass.subClasses.Add( dataName, subClass )		;
				}
				if( subClass != null )
				{
					DataClass childDataClass;
					// The child class is set up on first use, which can recurse through nested
					// containers.
					if( !mDataClasses.TryGetValue( dataItemType, out childDataClass ) )
						childDataClass	=	SetupDataClass( dataItemType )					;

					subClass.dataName	=	dataName										;
					subClass.dataClass	=	childDataClass									;
					subClass.parentClass	=	dataClass									;
					subClass.fieldInfo	=	fieldInfo										;
					subClass.propertyInfo	=	propertyInfo								;
				}
			}
			
			// Setup data item
			else
			{
				DataItem dataItem;
				if( dataClass.dataItems.TryGetValue( dataName, out dataItem ) )
				{
					if( overwrite )
					{
						dataItem			=	new DataItem()							;
						dataClass.dataItems[ dataName ]	=	dataItem						;
					}
				}
				else
				{
					dataItem				=	new DataItem()							;
					dataClass.dataItems.Add( dataName, dataItem )						;
				}
				if( dataItem != null )
				{
					dataItem.dataName	=	dataName										;
					dataItem.dataType	=	dataItemType									;
					dataItem.parentClass	=	dataClass									;
					dataItem.fieldInfo	=	fieldInfo										;
					dataItem.propertyInfo	=	propertyInfo								;
				}
			}
		}

		/// <summary>
		/// Check if data item has observing item
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <returns></returns>
		public DataObserving CheckDataObserving( IDataContainer container, string dataName )
		{
			return CheckDataObserving( container, dataName, false );
		}

		/// <summary>
		/// Check if data item has observing item
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <param name="autoAdd"></param>
		/// <returns></returns>
		public DataObserving CheckDataObserving( IDataContainer container, string dataName, bool autoAdd )
		{
			DataClass dataClass		=	GetDataClass( container )					;
			DataItem dataItem;
			// The full dotted name is looked up on the outer class, which holds the flattened
			// nested items.
			if( !dataClass.dataItems.TryGetValue( dataName, out dataItem ) )
				throw new Exception( "DataManager.CheckDataObserving() error : data '" + dataName + "' doesn't exist in container '" + container.GetType().ToString() + "' !!!" );

			return CheckDataObserving( container, dataClass, dataItem, autoAdd );
		}

		/// <summary>
		/// Check if data item has observing item
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataClass"></param>
		/// <param name="dataItem"></param>
		/// <param name="autoAdd"></param>
		/// <returns></returns>
		public DataObserving CheckDataObserving( IDataContainer container, DataClass dataClass, DataItem dataItem, bool autoAdd )
		{
			DataObserving dataObserving = null;
			// Observing lists are keyed by DataItem, which subclasses of a base share and nested
			// paths share with their child class, so one list can hold observers from many
			// containers; UpdateData filters them by container.
			if( !mDataObserving.TryGetValue( dataItem, out dataObserving ) )
			{
				if( !autoAdd )
					return null;
				dataObserving			=	new DataObserving()							;
				dataObserving.dataItem	=	dataItem									;
				mDataObserving.Add( dataItem, dataObserving );
			}
			return dataObserving;
		}
		#endregion

		#region Observer & Observing Functions
		
		/// <summary>
		/// Update the data from container's each data item
		/// </summary>
		/// <param name="container"></param>
		public void UpdateData( IDataContainer container )
		{
			DataClass dataClass		=	GetDataClass( container )								;
			foreach( KeyValuePair< string, DataItem > pair in dataClass.dataItems )				// update all data items
			{
				DataObserving dataObserving		=	CheckDataObserving( container, dataClass, pair.Value, false )	;
				if( dataObserving == null )								// There is no data observing, so skip updating data
					continue;
				object dataValue				=	GetData( container, pair.Key )		;
				UpdateData( container, pair.Key, dataValue )										;
			}
		}

		/// <summary>
		/// Update data by container and data name
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		public void UpdateData( IDataContainer container, string dataName )
		{
			DataObserving dataObserving		=	CheckDataObserving( container, dataName )							;
			if( dataObserving == null )								// There is no data observing, so skip updating data
				return;
			object dataValue				=	GetData( container, dataName )										;
			UpdateData( container, dataName, dataValue )														;
		}

		/// <summary>
		/// Update data by container and data name and data value
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <param name="dataValue"></param>
		public void UpdateData( IDataContainer container, string dataName, object dataValue )
		{
			if( container == null )
				return;

			DataObserving dataObserving		=	CheckDataObserving( container, dataName )							;
			if( dataObserving == null )								// There is no data observing, so skip updating data
				return;

			IDataContainer parentContainer	=	container															;
			string parentDataName			=	dataName															;
			// The update's own innermost container and leaf name, for comparing with observers
			// that registered through another path.
			GetDataContainer( ref parentContainer, ref parentDataName, GetDataClass( container ) )					;

			int i							=	0																	;
			while( i < dataObserving.items.Count )
			{
				DataObservingItem item		=	dataObserving.items[ i ]											;
				// Entries with a null container or observer are dropped while iterating; the index
				// is not advanced after a removal so the next entry is not skipped.
				if( item.container == null || item.observer == null )
				{
					dataObserving.items.RemoveAt( i );
					continue;
				}
				else
				{
					IDataContainer observerParentContainer	=	item.container										;
					string observerParentDataName			=	item.dataName										;
					// 부모 container 가 같다면 업데이트
					if( observerParentContainer == container && observerParentDataName == dataName )
						item.observer.OnUpdateData( item.container, item.dataName, dataValue, dataValue == null ? null : dataValue.GetType() )	;
					// 부모 container 를 따라가 값을 찾은 다음에 container 가 같다면 업데이트
					else if( GetDataContainer( ref observerParentContainer, ref observerParentDataName, GetDataClass( observerParentContainer ) )
					   && observerParentContainer == parentContainer && observerParentDataName == parentDataName )
						item.observer.OnUpdateData( item.container, item.dataName, dataValue, dataValue == null ? null : dataValue.GetType() );
				}
				i++																									;
			}
		}

		/// <summary>
		/// Update data by container and data name with smooth interpolation
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <param name="fromValue"></param>
		/// <param name="toValue"></param>
		/// <param name="delay"></param>
		/// <param name="duration"></param>
		public void UpdateData( IDataContainer container, string dataName, double fromValue, double toValue, float delay, float duration )
		{
			StartCoroutine( ProcessUpdateData( container, dataName, fromValue, toValue, delay, duration ) );
		}
		private IEnumerator ProcessUpdateData( IDataContainer container, string dataName, double fromValue, double toValue, float delay, float duration )
		{
			if( delay != 0.0f )
				yield return new WaitForSeconds( delay );

			// Spreads the change evenly over the duration: going 0 to 10 over 2 seconds adds 5 per
			// second of frame time. A zero duration divides by zero here, but the loop is skipped
			// and only fromValue and then toValue are sent.
			double gap					=	( toValue - fromValue ) / duration;
			double dataValue			=	fromValue										;
			UpdateData( container, dataName, (object)fromValue )						;
			while( duration > 0.0f )
			{
				yield return null											;
				// Frame steps rarely add up to the duration exactly, so the running value can pass
				// toValue on the last frame; the update after the loop sends toValue itself.
				dataValue				+=	gap * Time.deltaTime			;
				UpdateData( container, dataName, (object)dataValue )		;
				duration				-=	Time.deltaTime					;
			}
			UpdateData( container, dataName, (object)toValue )				;
		}

		/// <summary>
		/// Register observer by container and data name
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <param name="dataObserver"></param>
		public void RegisterObserver( IDataContainer container, string dataName, IDataObserver dataObserver )
		{
			// Creates the observing list if it is the first observer for this item.
			DataObserving dataObserving = CheckDataObserving( container, dataName, true )		;
			
			DataObservingItem item			=	new DataObservingItem()						;
			item.container					=	container									;
			item.dataName					=	dataName										;
			item.observer					=	dataObserver									;
			item.dataItem					=	dataObserving.dataItem							;
			dataObserving.items.Add( item )														;

			DataObserver observer			=	null										;
			if( !mDataObservers.TryGetValue( dataObserver, out observer ) )
			{
				observer					=	new DataObserver()							;
				observer.observer			=	dataObserver								;
				mDataObservers.Add( dataObserver, observer )										;
			}
			observer.items.Add( item )															;
			
			// First time to update data
			object dataValue				=	GetData( container, dataName )				;
			dataObserver.OnUpdateData( container, dataName, dataValue, dataObserving.dataItem.dataType )	;
		}

		/// <summary>
		/// Unregister observer
		/// </summary>
		/// <param name="container"></param>
		/// <param name="dataName"></param>
		/// <param name="dataObserver"></param>
		public void UnregisterObserver( IDataContainer container, string dataName, IDataObserver dataObserver )
		{
			DataObserver observer			=	null										;
			if( !mDataObservers.TryGetValue( dataObserver, out observer ) )
				return;
			bool succeed					=	false										;
			for( int i = 0 ; i < observer.items.Count ; i++ )
			{
				if( observer.items[ i ].container == container && observer.items[ i ].dataName == dataName && observer.items[ i ].observer == dataObserver )
				{
					DataObserving dataObserving;
					if( !mDataObserving.TryGetValue( observer.items[ i ].dataItem, out dataObserving ) )
						throw new Exception( "DataManager.UnregisterObserver() error : cant' find observing data !!!" );

					for( int j = 0 ; j < dataObserving.items.Count ; j++ )
					{
						DataObservingItem item = dataObserving.items[ j ];
						if( item.container == null || item.observer == null )
						{
							// The index goes back one after a removal so the following entry is
							// checked.
							dataObserving.items.RemoveAt( j-- );
							continue;
						}
						if( item.container == container && item.dataName == dataName && item.observer == dataObserver )
						{
							succeed			=	true										;
							dataObserving.items.RemoveAt( j )								;
						}
					}
					// Removing while looping forward skips the entry that moves into this
					// position.
					observer.items.RemoveAt( i )												;
				}
			}
			if( !succeed )
				Logger.LogWarning( "DataManager.UnregisterObserver() warning : not unregistered observer '" + dataObserver.ToString() + "' , data '" + dataName + "' , container '" + container.ToString() + "' !!!" );
		}

		/// <summary>
		/// Invalid function
		/// </summary>
		/// <param name="dataName"></param>
		/// <param name="dataObserver"></param>
		public override void UnregisterObserver( string dataName, IDataObserver dataObserver )
		{
			// Containers must always be named, so this overload only logs an exception.
			Logger.LogException( new Exception( "DataManager.UnregisterObserver() exception : UnregisterObserver(string dataName, IDataObserver dataObserver) is invalid function !!!" ) );
		}

		/// <summary>
		///  Unregister observer from all containers
		/// </summary>
		/// <param name="dataObserver"></param>
		public void UnregisterObserver( IDataObserver dataObserver )
		{
			DataObserver observer			=	null										;
			if( !mDataObservers.TryGetValue( dataObserver, out observer ) )
				return;
			bool succeed					=	false										;
			for( int i = 0 ; i < observer.items.Count ; i++ )
			{
				DataObserving dataObserving;
				if( !mDataObserving.TryGetValue( observer.items[ i ].dataItem, out dataObserving ) )
					throw new Exception( "DataManager.UnregisterObserver() error : cant' find observing data !!!" );

				for( int j = 0 ; j < dataObserving.items.Count ; j++ )
				{
					DataObservingItem item = dataObserving.items[ j ];
					if( item.container == null || item.observer == null )
					{
						dataObserving.items.RemoveAt( j-- );
						continue;
					}
					if( dataObserving.items[ j ].observer == dataObserver )
					{
						succeed				=	true										;
						dataObserving.items.RemoveAt( j )		;
					}
				}
			}
			// The observer's record stays in the map with an empty list, so a later registration
			// reuses it.
			observer.items.Clear()				;
			
			if( !succeed )
				Logger.LogWarning( "DataManager.UnregisterObserver() warning : not unregistered observer '" + dataObserver.ToString() + "' !!!" );
		}
		#endregion
		
		#region Replace DataContainer

		/// <summary>
		/// Replace container ( for proxy interface, always returns proxy object )
		/// </summary>
		/// <param name="origin"></param>
		/// <param name="replace"></param>
		public void ReplaceDataContainer( IDataContainer origin, IDataContainer replace )
		{
			// Replaces any earlier replacement for the same origin.
			if( mReplacements.ContainsKey( origin ) )
				mReplacements[ origin ]		=	replace			;
			else
				mReplacements.Add( origin, replace )			;
		}
		#endregion
	}
}
