/*
 * Turns JSON text into response objects and objects back into JSON, using
 * DataContractJsonSerializer. Each named method is a typed shortcut over the generic Deserialize,
 * which builds a fresh serializer for the requested type on every call. Serialize picks the
 * serializer from the object's runtime type, so members of derived types are written too.
 */
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using Garlalin.Data;

namespace Garlalin.Json
{
    public class JsonParser
    {
        public static GetVersion GetVersion(string str)
        {
            return Deserialize<GetVersion>(str);
        }

        public static Login Login(string str)
        {
            return Deserialize<Login>(str);
        }

        public static FindCitys FindCitys(string str)
        {
            return Deserialize<FindCitys>(str);
        }

        public static FindDeals FindDeals(string str)
        {
            return Deserialize<FindDeals>(str);
        }

        public static FindTravelDeals FindTravelDeals(string str)
        {
            return Deserialize<FindTravelDeals>(str);
        }

        public static FindDeal FindDeal(string str)
        {
            return Deserialize<FindDeal>(str);
        }

        public static FindOrders FindOrders(string str)
        {
            return Deserialize<FindOrders>(str);
        }

        public static FindOrder FindOrder(string str)
        {
            return Deserialize<FindOrder>(str);
        }

        public static FindCoupons FindCoupons(string str)
        {
            return Deserialize<FindCoupons>(str);
        }

        public static string Serialize(object objectToSerialize)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(objectToSerialize.GetType());
                serializer.WriteObject(ms, objectToSerialize);
                // The write leaves the position at the end, so without rewinding, ReadToEnd would
                // return an empty string.
                ms.Position = 0;
                // Disposing the reader also closes the memory stream, so the outer using disposes
                // it a second time.
                using (StreamReader sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public static T Deserialize<T>(string jsonString)
        {
            // The text is encoded as UTF-8 to match the encoding the JSON serializer reads by
            // default. A null string throws in GetBytes.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                // JSON members with no matching property are skipped, and properties absent from
                // the JSON keep their default values.
                return (T)serializer.ReadObject(ms);
            }
        }
    }
}
