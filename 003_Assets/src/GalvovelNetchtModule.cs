#region

using GALVOVEL.Functions;
using GALVOVEL.Utils;
using ResponseModels;

#endregion

#pragma warning disable 1591

namespace GALVOVEL
{
    public static partial class Galvovel
    {
        #region NonGalvovelReturnObject

        internal delegate void NonGalvovelCallback(HttpResponse nonGalvovelReturnObject);

        #endregion
    }

    public class PlayerTableTransactionRead : PlayerTableTransaction
    {
        public PlayerTableTransactionRead AddGetOtherData(string tableName, string inDate,
            string owner_inDate)
        {
            var playerDataTransactionData = new PlayerTableTransactionData();
            playerDataTransactionData.action = TransactionAction.Get;
            playerDataTransactionData.table  = tableName;
            playerDataTransactionData.inDate = inDate;
            playerDataTransactionData.ownerInDate  = owner_inDate;
            playerDataTransactionDatas.Add(playerDataTransactionData);

            return this;
        }

        public PlayerTableTransactionRead AddGetAllLatestData(string tableName)
        {
            var playerDataTransactionData = new PlayerTableTransactionData();
            playerDataTransactionData.action = TransactionAction.Get;
            playerDataTransactionData.table  = tableName;
            playerDataTransactionData.where  = new Where();
            playerDataTransactionDatas.Add(playerDataTransactionData);

            return this;
        }

        public PlayerTableTransactionRead AddGetOtherLatestData(string tableName, string owner_inDate)
        {
            var playerDataTransactionData = new PlayerTableTransactionData();
            playerDataTransactionData.action = TransactionAction.Get;
            playerDataTransactionData.table  = tableName;
            var where = new Where();
            where.Equal(ownerIndate, owner_inDate);
            playerDataTransactionData.where  = where;
            playerDataTransactionDatas.Add(playerDataTransactionData);

            return this;
        }

        public PlayerTableTransactionRead AddGetMyLatestData(string tableName)
        {
            var playerDataTransactionData = new PlayerTableTransactionData();
            playerDataTransactionData.action = TransactionAction.Get;
            playerDataTransactionData.table  = tableName;
            var where = new Where();
            where.Equal(ownerIndate, Galvovel.PlayerInDate);
            playerDataTransactionData.where  = where;
            playerDataTransactionDatas.Add(playerDataTransactionData);

            return this;
        }

        public PlayerTableTransactionRead AddGetMyData(string tableName, string inDate)
        {
            var playerDataTransactionData = new PlayerTableTransactionData();
            playerDataTransactionData.action = TransactionAction.Get;
            playerDataTransactionData.table  = tableName;
            playerDataTransactionData.inDate = inDate;
            playerDataTransactionData.ownerInDate  = Galvovel.PlayerInDate;
            playerDataTransactionDatas.Add(playerDataTransactionData);

            return this;
        }
    }
}

#pragma warning restore 1591
