/*
 * Reads and changes the coin balances in the save data held by StorageManager. Each change marks
 * the save as dirty, so StorageManager writes it on its next update. Each change also fires an
 * event so that listeners can refresh. The darts count can only be read, because it is computed
 * from the level stars.
 */
using ValroVo.MEvent;

namespace ValroVo
{
    /// <summary>
    ///     货币控制：灵魂币、月亮币存在存档里，飞镖数为关卡星数之和
    /// </summary>
    public class MoneyCtrl : Singleton<MoneyCtrl>
    {
        public float SoulCoin => Singleton<StorageManager>.Instance.GetStorageData().SoulCoin;

        public float MoonCoin => Singleton<StorageManager>.Instance.GetStorageData().MoonCoin;

        /// <summary>
        /// This is read-only: there is no add or reduce for darts, which grow only as LevelStars
        /// grows.
        /// </summary>
        public int DartsCoin => Singleton<StorageManager>.Instance.GetStorageData().DartsCoin;

        /// <summary>
        ///     增加灵魂币
        /// </summary>
        /// <param name="num">数量</param>
        /// <param name="flag">The reward paths pass true; it changes nothing.</param>
        public void AddSoul(float num, bool flag = false)
        {
            Singleton<StorageManager>.Instance.GetStorageData().SoulCoin += num;
            OnSoulCoinChange();
        }

        /// <summary>
        ///     减少灵魂币，余额不足时不扣并返回 false
        /// </summary>
        public bool ReduceSoul(float num)
        {
            var data = Singleton<StorageManager>.Instance.GetStorageData();
            // A balance equal to num passes. With 10 coins, ReduceSoul(10) leaves 0 and returns
            // true, while ReduceSoul(10.5f) returns false, changes nothing and fires no event.
            if (data.SoulCoin < num) return false;
            data.SoulCoin -= num;
            OnSoulCoinChange();
            return true;
        }

        /// <summary>
        ///     增加月亮币
        /// </summary>
        /// <param name="num">数量</param>
        /// <param name="flag">The reward paths pass true; it changes nothing.</param>
        public void AddMoonCoin(float num, bool flag = false)
        {
            Singleton<StorageManager>.Instance.GetStorageData().MoonCoin += num;
            OnMoonCoinChange();
        }

        /// <summary>
        ///     减少月亮币，余额不足时不扣并返回 false
        /// </summary>
        public bool ReduceMoonCoin(float num)
        {
            var data = Singleton<StorageManager>.Instance.GetStorageData();
            if (data.MoonCoin < num) return false;
            data.MoonCoin -= num;
            OnMoonCoinChange();
            return true;
        }

        private void OnSoulCoinChange()
        {
            // This only sets the dirty flag; the file itself is written later, by
            // StorageManager.OnUpdate.
            Singleton<StorageManager>.Instance.DataChange = true;
            Singleton<EventManager>.Instance.Fire(eEventType.SoulCoinChange);
        }

        private void OnMoonCoinChange()
        {
            Singleton<StorageManager>.Instance.DataChange = true;
            Singleton<EventManager>.Instance.Fire(eEventType.MoonCoinChange);
        }
    }
}
