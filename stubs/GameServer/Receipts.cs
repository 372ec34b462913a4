// The server stand-in's receipt check for commerce/purchase: the receipt the client sends is the
// Base64 of {"SKPaymentTransactionReceiptSignedData", "SKPaymentTransactionReceiptSignature"}, and
// it is good only when the store stand-in signed and issued it for the product bought.
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        private static void VerifyReceipt(string receipt, JObject product)
        {
            JObject signed;
            try
            {
                signed = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(receipt)));
            }
            catch (Exception e) when (e is FormatException || e is JsonException)
            {
                throw new ServerException(400, "invalid receipt");
            }
            string data = Str(signed, "SKPaymentTransactionReceiptSignedData");
            if (!StandInStore.VerifySignedData(data, Str(signed, "SKPaymentTransactionReceiptSignature")))
            {
                throw new ServerException(400, "invalid receipt");
            }
            string productId = Str(JObject.Parse(data), "productId");
            if (productId != Str(product, "name") && productId != Str(product, "foreignId"))
            {
                throw new ServerException(400, "receipt is for another product");
            }
        }
    }
}
