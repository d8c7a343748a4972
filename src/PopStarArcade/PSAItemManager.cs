/*
 * Ties a single item to the data-binding system and the item manager. SingleItem forwards
 * IDataContainer calls to DataManager.instance and does nothing when that instance is absent. It
 * resolves its item guid lazily through the abstract GetItemGuid, then reads templates, instances
 * and counts by that guid. SingleTypeItem chooses the first template of an ItemType, and
 * SingleCoinItem chooses the coin template whose coinType matches.
 */
using NorneFen;

namespace PopStarArcade
{
    public abstract class SingleItem<T> : IDataContainer where T : ItemTemplate
    {
        DataManager.DataClass mDataClass = null;
        /// <summary>
        /// Looked up on first access; it stays null while there is no DataManager instance and is
        /// looked up again on each later access.
        /// </summary>
        public DataManager.DataClass dataClass
        {
            get 
            { 
                if (mDataClass == null && DataManager.instance)
                {
                    mDataClass = DataManager.instance.GetDataClass(this);
                }
                return mDataClass; 
            }
        }

        /// <summary>
        /// Relies on dataClass having been resolved, which needs a DataManager instance.
        /// </summary>
        public string[] dataNames
        {
            get
            {
                return dataClass.dataNames;
            }
        }

        /// <summary>
        /// Each UpdateData and observer call below checks DataManager.instance first, so calls made
        /// before the manager exists are dropped.
        /// </summary>
        public void UpdateData()
        {
            if (DataManager.instance)
            {
                DataManager.instance.UpdateData(this);
            }
        }

        public void UpdateData(string dataName)
        {
            if (DataManager.instance)
            {
                DataManager.instance.UpdateData(this, dataName);
            }
        }

        public void UpdateData(string dataName, object dataValue)
        {
            if (DataManager.instance)
            {
                DataManager.instance.UpdateData(this, dataName, dataValue);
            }
        }

        public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
        {
            if (DataManager.instance)
            {
                DataManager.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
            }
        }

        public void RegisterObserver(string dataName, IDataObserver dataObserver)
        {
            if (DataManager.instance)
            {
                DataManager.instance.RegisterObserver(this, dataName, dataObserver);
            }
        }

        public void UnregisterObserver(string dataName, IDataObserver dataObserver)
        {
            if (DataManager.instance)
            {
                DataManager.instance.UnregisterObserver(this, dataName, dataObserver);
            }
        }

        string mItemGuid = null;
        /// <summary>
        /// An empty result is not cached, so GetItemGuid runs again on every access until a
        /// template exists. CheckItemInstance is called only when a non-empty guid is first stored.
        /// </summary>
        public string itemGuid
        {
            get
            {
                if (string.IsNullOrEmpty(mItemGuid) == true)
                {
                    mItemGuid = GetItemGuid();

                    if (string.IsNullOrEmpty(mItemGuid) == false)
                    {
                        ItemManager.instance.CheckItemInstance(mItemGuid);
                    }
                }

                return mItemGuid;
            }
        }

        public T itemTemplate
        {
            get
            {
                return ItemManager.instance.GetTemplateByGuid(itemGuid) as T;
            }
        }

        public ItemInstance itemInstance
        {
            get
            {
                return ItemManager.instance.GetItem(itemGuid);
            }
        }

        /// <summary>
        /// The getter counts through ItemManager. The setter writes only when a template resolves,
        /// and it then indexes itemDictionary by the guid directly, so an entry for that guid must
        /// already be there.
        /// </summary>
        public int itemCount
        {
            get
            {
                return ItemManager.instance.CountItem(itemGuid);
            }
            set
            {
                if (itemTemplate)
                {
                    ItemManager.instance.itemDictionary[itemGuid].itemCount = value;
                }
            }
        }

        protected abstract string GetItemGuid();
    }

    public class SingleTypeItem<T> : SingleItem<T> where T : ItemTemplate
    {
        public readonly ItemType itemType;

        public SingleTypeItem(ItemType itemType)
        {
            this.itemType = itemType;
        }

        /// <summary>
        /// Takes the first template of the type; with none, or a null array, it returns an empty
        /// string.
        /// </summary>
        protected sealed override string GetItemGuid()
        {
            var items = ItemManager.instance.GetItemTemplates(itemType);
            if (items != null && items.Length > 0)
            {
                return items[0].guid;
            }

            return string.Empty;
        }
    }

    public class SingleCoinItem<T> : SingleItem<T> where T : ItemTemplate
    {
        CoinItem.CoinType coinType;

        public SingleCoinItem(CoinItem.CoinType coinType)
        {
            this.coinType = coinType;
        }

        /// <summary>
        /// The foreach casts each Coin template to CoinItem, so every template of type Coin must be
        /// a CoinItem. The first one whose coinType matches wins, and no match gives an empty
        /// string.
        /// </summary>
        protected sealed override string GetItemGuid()
        {
            var coinItems = ItemManager.instance.GetItemTemplates(ItemType.Coin);
            if (coinItems != null && coinItems.Length > 0)
            {
                foreach (CoinItem coinItem in coinItems)
                {
                    if (coinItem.coinType == coinType)
                    {
                        return coinItem.guid;
                    }
                }
            }

            return string.Empty;
        }
    }
}
