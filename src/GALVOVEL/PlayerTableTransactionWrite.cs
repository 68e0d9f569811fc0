/*
 * Builds a batch of write operations for player tables through chained calls: each Add method
 * fills one new PlayerTableTransactionData, appends it to the inherited playerDataTransactionDatas
 * list and returns the same instance, so calls can be strung together. Entries stay in the order
 * they were added, and nothing in this class sends them. Inserts use the Put action, updates use
 * Update and deletes use Delete. The methods differ in how they pick the target row: either an
 * explicit inDate with an owner inDate, or a Where filter on the current player's inDate.
 */
using System.Collections.Concurrent;

using UnityEngine;
using GALVOVEL.Functions;
using System.Net.Http;

namespace GALVOVEL
{
    public class PlayerTableTransactionWrite : PlayerTableTransaction
    {
        public PlayerTableTransactionWrite AddInsert(string tableName, Param param)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Put;
            updateData.table = tableName;
            updateData.param = param;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }

        public PlayerTableTransactionWrite AddUpdateOtherData(string tableName, string inDate, string owner_inDate, Param param)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Update;
            updateData.table = tableName;
            updateData.inDate = inDate;
            updateData.ownerInDate = owner_inDate;
            updateData.param = param;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }


        /// <summary>
        /// Instead of a row inDate, this entry carries a Where filter matching ownerIndate to
        /// Galvovel.PlayerInDate as read at the moment of the call, so the row is chosen by owner
        /// rather than by key.
        /// </summary>
        public PlayerTableTransactionWrite AddUpdateMyLatestData(string tableName, Param param)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Update;
            updateData.table = tableName;

            Where where = new Where();
            where.Equal(ownerIndate, Galvovel.PlayerInDate);
            updateData.where = where;

            updateData.param = param;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }

        /// <summary>
        /// Same shape as AddUpdateOtherData, but the owner is fixed to the current player's
        /// Galvovel.PlayerInDate as it stands when this is called.
        /// </summary>
        public PlayerTableTransactionWrite AddUpdateMyData(string tableName, string inDate, Param param)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Update;
            updateData.table = tableName;
            updateData.inDate = inDate;
            updateData.ownerInDate = Galvovel.PlayerInDate;
            updateData.param = param;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }

        /// <summary>
        /// Delete counterpart of AddUpdateMyLatestData: it sets no inDate and no param, only the
        /// owner filter on Galvovel.PlayerInDate.
        /// </summary>
        public PlayerTableTransactionWrite AddDeleteMyLatestData(string tableName)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Delete;
            updateData.table = tableName;

            Where where = new Where();
            where.Equal(ownerIndate, Galvovel.PlayerInDate);
            updateData.where = where;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }

        public PlayerTableTransactionWrite AddDeleteMyData(string tableName, string inDate)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Delete;
            updateData.inDate = inDate;
            updateData.table = tableName;
            updateData.ownerInDate = Galvovel.PlayerInDate;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }

        public PlayerTableTransactionWrite AddDeleteOtherData(string tableName, string inDate, string owner_inDate)
        {
            PlayerTableTransactionData updateData = new PlayerTableTransactionData();
            updateData.action = TransactionAction.Delete;
            updateData.inDate = inDate;
            updateData.table = tableName;
            updateData.ownerInDate = owner_inDate;

            playerDataTransactionDatas.Add(updateData);
            return this;
        }

    }
}
