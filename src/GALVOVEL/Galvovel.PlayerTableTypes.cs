/*
 * Provides the building blocks for player-table read transactions. Where nests equality conditions
 * as operator/value pairs. PlayerTableTransactionRead is a fluent builder, and each Add call
 * appends one PlayerTableTransactionData entry that names the table and addresses rows by inDate,
 * owner or a Where filter. Each entry later writes itself into a SortedList through UseJsonData,
 * leaving out any field that is null.
 */
#region

using System.Collections;
using System.Collections.Generic;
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

        /// <summary>
        /// Used for responses handled as a raw HttpResponse instead of a GalvovelReturnObject.
        /// </summary>
        internal delegate void NonGalvovelCallback(HttpResponse nonGalvovelReturnObject);

        #endregion
    }

    /// <summary>
    /// UseJsonData sends action.ToString(), so the member name itself is the wire value; for
    /// example, Get is sent as "Get", and renaming a member changes the request.
    /// </summary>
    public enum TransactionAction
    {
        Get,
        Put,
        Update,
        Delete
    }

    public enum TableSortOrder
    {
        DESC,
        ASC
    }

    public enum TableReadScope
    {
        All,
        Mine
    }

    /// <summary>
    /// PlayerTable 조회 조건입니다. (ex. {"owner_inDate":{"operator":"EQ","value":"..."}})
    /// </summary>
    public class Where : Param
    {
        /// <summary>
        /// Writes the column with {"operator":"EQ","value":value} beneath it and returns the same
        /// Where, so further conditions can be chained onto one filter.
        /// </summary>
        public Where Equal(string column, string value)
        {
            Add(column, new Param().Add("operator", "EQ").Add("value", value));
            return this;
        }
    }

    public class PlayerTableTransaction
    {
        /// <summary>
        /// The column name used by the owner filters in AddGetOtherLatestData and
        /// AddGetMyLatestData.
        /// </summary>
        protected readonly string ownerIndate = "owner_inDate";

        /// <summary>
        /// Entries are kept in the order the Add methods were called.
        /// </summary>
        internal List<PlayerTableTransactionData> playerDataTransactionDatas = new List<PlayerTableTransactionData>();

        public class PlayerTableTransactionData
        {
            internal TransactionAction action;
            internal string table;
            internal string inDate;
            internal string ownerInDate;
            internal Where where;
            internal Param param;

            /// <summary>
            /// Adds "action" and "table" unconditionally and the other keys only when they are not
            /// null. A non-null overrideParam replaces param. For example, AddGetMyData("t", "x")
            /// yields action "Get", table "t", inDate "x" and ownerInDate set to PlayerInDate, with
            /// no where or param key. SortedList keeps the keys in sorted order rather than
            /// insertion order.
            /// </summary>
            internal void UseJsonData(ref List<SortedList> sortedListsList, Param overrideParam)
            {
                var data = new SortedList();
                data.Add("action", action.ToString());
                data.Add("table", table);
                if (inDate != null) data.Add("inDate", inDate);
                if (ownerInDate != null) data.Add("ownerInDate", ownerInDate);
                if (where != null) data.Add("where", where.GetValue());
                if ((overrideParam ?? param) != null) data.Add("param", (overrideParam ?? param).GetValue());
                sortedListsList.Add(data);
            }
        }
    }

    public class PlayerTableTransactionRead : PlayerTableTransaction
    {
        /// <summary>
        /// Addresses a single row by its inDate together with the owner's inDate, with no Where
        /// filter.
        /// </summary>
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

        /// <summary>
        /// The Where is empty but not null, so the entry still carries a "where" key whose value
        /// has no conditions.
        /// </summary>
        public PlayerTableTransactionRead AddGetAllLatestData(string tableName)
        {
            var playerDataTransactionData = new PlayerTableTransactionData();
            playerDataTransactionData.action = TransactionAction.Get;
            playerDataTransactionData.table  = tableName;
            playerDataTransactionData.where  = new Where();
            playerDataTransactionDatas.Add(playerDataTransactionData);

            return this;
        }

        /// <summary>
        /// Filters on owner_inDate equal to the given value instead of addressing a specific row
        /// inDate.
        /// </summary>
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

        /// <summary>
        /// Galvovel.PlayerInDate is read when this method is called, not when the transaction is
        /// sent, so it must be called after login has set PlayerInDate.
        /// </summary>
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

        /// <summary>
        /// Like AddGetOtherData, except the owner is always the current player's PlayerInDate at
        /// call time.
        /// </summary>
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
