/*
 * Wraps the application's isolated-storage settings as typed properties, so that pages can pass
 * values such as the city, deal id, coupon, user credentials and last login to each other. Each
 * getter reads through GetValueOrDefault and returns the property's default constant when the key
 * is absent. Each setter writes through AddOrUpdateValue and then calls Save at once.
 * IsolatedStorageSettings.ApplicationSettings is one shared store, so a value set through one
 * page's instance can be read through another page's instance.
 */
using System.IO.IsolatedStorage;
using System;
using System.Collections.Generic;
using Garlalin.Data;

namespace Garlalin
{
    /// <summary>
    /// 用于内存中设置读取的包装类
    /// </summary>
    public class SettingsReader
    {
        IsolatedStorageSettings isolatedStore;

        public SettingsReader()
        {
            try
            {
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true when the value was written or added. Reading a missing key through the
        /// indexer throws KeyNotFoundException, which is caught and turned into an Add. Any other
        /// exception is swallowed, and the method returns false.
        /// </summary>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            bool valueChanged = false;

            // If the key exists
            try
            {
                if (isolatedStore[Key] != value)
                {
                    // If the value has changed
                    // Store the new value
                    isolatedStore[Key] = value;
                    valueChanged = true;
                }
            }
            // Otherwise create the key.
            catch (KeyNotFoundException)
            {
                isolatedStore.Add(Key, value);
                valueChanged = true;
            }
            catch (ArgumentException)
            {
                isolatedStore.Add(Key, value);
                valueChanged = true;
            }
            catch (Exception) { }

            return valueChanged;
        }

        /// <summary>
        /// Returns defaultValue when the key is missing. A stored value of another type is not
        /// caught here: the cast's exception reaches the caller.
        /// </summary>
        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            // If the key exists, retrieve the value.
            try { value = (valueType)isolatedStore[Key]; }
            // Otherwise, use the default value.
            catch (KeyNotFoundException) { value = defaultValue; }
            catch (ArgumentException) { value = defaultValue; }

            return value;
        }

        /// <summary>
        /// Writes the settings to isolated storage. Every property setter calls it after each
        /// change.
        /// </summary>
        public void Save()
        {
            isolatedStore.Save();
        }

        //界面传值用到的变量名称
        private const string CityKeyName = "City";
        private const string FindCitysKeyName = "FindCitys";

        private const string DealIdKeyName = "DealId";

        private const string UserInfoKeyName = "UserInfo";

        private const string OrderIdKeyName = "OrderId";
        private const string CouponKeyName = "Coupon";

        private const string LastLoginKeyName = "LastLogin";

        //界面传值用到的默认变量值
        public const City CityDefault = null;
        /// <summary>
        /// C# allows only null as a constant of a reference type, so these getters return null when
        /// nothing is stored.
        /// </summary>
        public const FindCitys FindCitysDefault = null;

        /// <summary>
        /// Returned when no deal id or order id has been stored.
        /// </summary>
        public const double DealIdDefault = -1;

        public const UserInfo UserInfoDefault = null;

        public const double OrderIdDefault = 0;
        public const Coupon CouponDefault = null;

        public const Login LastLoginDefault = null;

        //界面传值用到的get set方法
        public City City
        {
            get
            {
                return GetValueOrDefault<City>(CityKeyName, CityDefault);
            }
            set
            {
                AddOrUpdateValue(CityKeyName, value);
                Save();
            }
        }

        public FindCitys FindCitys
        {
            get
            {
                return GetValueOrDefault<FindCitys>(FindCitysKeyName, FindCitysDefault);
            }
            set
            {
                AddOrUpdateValue(FindCitysKeyName, value);
                Save();
            }
        }

        /// <summary>
        /// TravelDealPage stores the tapped deal's id here before it opens the detail page.
        /// </summary>
        public double DealId
        {
            get
            {
                return GetValueOrDefault<double>(DealIdKeyName, DealIdDefault);
            }
            set
            {
                AddOrUpdateValue(DealIdKeyName, value);
                Save();
            }
        }

        /// <summary>
        /// CouponsPivotPage reads userName and password from here to log in again.
        /// </summary>
        public UserInfo UserInfo
        {
            get
            {
                return GetValueOrDefault<UserInfo>(UserInfoKeyName, UserInfoDefault);
            }
            set
            {
                AddOrUpdateValue(UserInfoKeyName, value);
                Save();
            }
        }

        public double OrderId
        {
            get
            {
                return GetValueOrDefault<double>(OrderIdKeyName, OrderIdDefault);
            }
            set
            {
                AddOrUpdateValue(OrderIdKeyName, value);
                Save();
            }
        }

        public Coupon Coupon
        {
            get
            {
                return GetValueOrDefault<Coupon>(CouponKeyName, CouponDefault);
            }
            set
            {
                AddOrUpdateValue(CouponKeyName, value);
                Save();
            }
        }


        public Login LastLogin
        {
            get
            {
                return GetValueOrDefault<Login>(LastLoginKeyName, LastLoginDefault);
            }
            set
            {
                AddOrUpdateValue(LastLoginKeyName, value);
                Save();
            }
        }
    }
}
