/*
 * Business layer for systematic transfer (STP) orders over a SQLite database. A new order is
 * stored as two rows in Orders. The first row is for the in-scheme. The second row is for the
 * out-scheme, and its InTransactionSeqNo is set from last_insert_rowid() after the first insert.
 * TransactionDetails carries one such pair and can fill itself from a query by copying each column
 * into the property of the same name. MFManager reads schemes, STP rules, holdings and users, and
 * validates and then inserts or updates orders. MFCommonMethods runs the SQL, binding values
 * either as positional @p0, @p1, ... or as every TransactionDetails property under its own name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using FT.GenericBL;
using Mono.Data.Sqlite;

namespace FT.MutualFundBL
{
    public static class MFCommon
    {
        public enum TransactionType { STP, TO }
        /// <summary>
        /// Numbered from 1, so SubmitTransaction compares the text TransactionMode with "2", the
        /// number of ModifyOrder.
        /// </summary>
        public enum TransactionMode { PlaceOrder = 1, ModifyOrder = 2, ModifySTP = 3 }
        public enum InTransactionType { TI }
    }

    /// <summary>
    /// A STP order's TO leg, with its TI leg's scheme; the properties are named as the columns of Orders.
    /// </summary>
    public class TransactionDetails
    {
        /// <summary>
        /// Starts empty, so a load that finds no row leaves it empty rather than null; the other
        /// strings stay null.
        /// </summary>
        public string SchemeCode { get; set; } = string.Empty;
        public string AMCCode { get; set; }
        public string TransactionType { get; set; }
        public string SubTransactionType { get; set; }
        public string TransactionMode { get; set; }
        public string TransactionSeqNo { get; set; }
        public string BaseTransactionSeqNo { get; set; }
        public string InTransactionSeqNo { get; set; }
        public string InTransactionType { get; set; }
        public string InSchemeCode { get; set; }
        public string LastUpdateTime { get; set; }
        public double Amount { get; set; }
        public string Frequency { get; set; }
        public int EnrolmentPeriod { get; set; }
        public int RemainingDues { get; set; }
        public string StartingDate { get; set; }
        public string Option { get; set; }
        public int ExchangeCode { get; set; }
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string FolioNo { get; set; }

        public TransactionDetails()
        {
        }

        /// <summary>
        /// Loads an order; SchemeCode stays empty when there is none.
        /// </summary>
        public TransactionDetails(string strTransactionNo, string strSubTransactionType, string strConString)
        {
            // The LEFT JOIN keeps an out-leg row whose linked row is missing, with InSchemeCode
            // then NULL. Only rows of type TO match.
            DataTable dtOrder = MFCommonMethods.GetDataSet("SELECT o.*, i.SchemeCode AS InSchemeCode FROM Orders o LEFT JOIN Orders i ON i.TransactionSeqNo = o.InTransactionSeqNo"
                + " WHERE o.TransactionSeqNo = @p0 AND o.SubTransactionType = @p1 AND o.TransactionType = @p2", strConString, strTransactionNo, strSubTransactionType, MFCommon.TransactionType.TO.ToString()).Tables[0];
            // With several matching rows the last one's values win. No row leaves every property
            // at its default.
            foreach (DataRow drOrder in dtOrder.Rows)
            {
                foreach (DataColumn dcOrder in dtOrder.Columns)
                {
                    // Columns with no property of the same case-sensitive name, such as Status,
                    // are skipped.
                    PropertyInfo objProperty = GetType().GetProperty(dcOrder.ColumnName);
                    // ChangeType converts the column's stored type to the property's, e.g. a
                    // 64-bit integer into int.
                    objProperty?.SetValue(this, Convert.ChangeType(drOrder[dcOrder], objProperty.PropertyType), null);
                }
            }
        }
    }

    public static class MFManager
    {
        /// <summary>
        /// Tables[0] the scheme's details, Tables[1] its STP rules, when the scheme allows the transaction type out.
        /// </summary>
        public static GenericResponse GetSchemeDetails(int nExchangeCode, string strSchemeCode, string strTransactionType, string strConString, string strXPlazaGroupId)
        {
            // Both statements share this filter and so the same four values. instr(...) > 0 keeps
            // schemes whose OutTypes text contains the type anywhere.
            string strWhere = " WHERE s.SchemeCode = @p0 AND s.ExchangeCode = @p1 AND s.XPlazaGroupId = @p2 AND instr(s.OutTypes, @p3) > 0";
            // The arguments follow the order @p0 to @p3, not the method's parameter order. The two
            // statements give Tables[0] and Tables[1]; when the scheme fails the filter, both
            // tables are empty.
            return MFCommonMethods.GetResponse("SELECT SchemeName, AMCName, NAV FROM Schemes s" + strWhere
                + "; SELECT Frequency, MinAmount, MinInstallments, StartDays FROM STPRules JOIN Schemes s USING(SchemeCode)" + strWhere, strConString, strSchemeCode, nExchangeCode, strXPlazaGroupId, strTransactionType);
        }

        /// <summary>
        /// The user's holdings that the transaction type may take out, by exchange (0: all), scheme, AMC, folio (empty: all),
        /// unit status (P: allotted, U: pending) and active flag (Y, N).
        /// </summary>
        public static GenericResponse GetUserAMCDetails(string strUserId, string strGroupId, int nExchangeCode, string strSchemeCode, string strAMCCode, string strFolioNo, string strUnitStatus, string strActive, string strTransactionType, string strConString)
        {
            // Each optional filter has the form "@pN IN (blank, column)", so exchange 0 or an
            // empty scheme, AMC or folio matches every row. For example, exchange 0 tests 0 IN (0,
            // h.ExchangeCode), which is always true. ifnull lets a null folio act as empty, but a
            // null scheme or AMC matches no row.
            return MFCommonMethods.GetResponse("SELECT h.*, SchemeName, AMCCode FROM Holdings h JOIN Schemes USING(SchemeCode)"
                + " WHERE UserId = @p0 AND GroupId = @p1 AND @p2 IN (0, h.ExchangeCode) AND @p3 IN ('', SchemeCode) AND @p4 IN ('', AMCCode) AND ifnull(@p5, '') IN ('', FolioNo)"
                + " AND UnitStatus = @p6 AND Active = @p7 AND instr(OutTypes, @p8) > 0", strConString, strUserId, strGroupId, nExchangeCode, strSchemeCode, strAMCCode, strFolioNo, strUnitStatus, strActive, strTransactionType);
        }

        public static string GetLoginThruOdin(string strUserId, string strGroupId, string strConString)
        {
            DataTable dtUser = MFCommonMethods.GetDataSet("SELECT LoginThruOdin FROM Users WHERE UserId = @p0 AND GroupId = @p1", strConString, strUserId, strGroupId).Tables[0];
            // Stored NULL gives "".
            return dtUser.Rows.Count > 0 ? dtUser.Rows[0][0].ToString() : "N";
        }

        /// <summary>
        /// Checks a STP order against its frequency's rule; mode "C" then saves both legs, a modified order only while its last update time matches.
        /// </summary>
        public static GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strOEUIMode, string strConString)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            // Every failed check adds a message, so all problems are reported together rather than
            // stopping at the first one.
            List<string> lstMessages = objGenericResponse.Messages;
            // "Select" counts as no in-scheme chosen, the same as an empty one. A missing Option
            // fails the same check.
            if (string.IsNullOrEmpty(objTransactionDetails.InSchemeCode) || objTransactionDetails.InSchemeCode == "Select" || string.IsNullOrEmpty(objTransactionDetails.Option))
            {
                lstMessages.Add(MsgManager.GetMsgCodeValue("MF150"));
            }
            // The rule is found by the out-scheme and the chosen frequency; only the first
            // matching row is used.
            DataTable dtRule = MFCommonMethods.GetDataSet("SELECT MinAmount, MinInstallments FROM STPRules WHERE SchemeCode = @p0 AND Frequency = @p1", strConString, objTransactionDetails.SchemeCode, objTransactionDetails.Frequency).Tables[0];
            if (dtRule.Rows.Count == 0)
            {
                lstMessages.Add(MsgManager.GetMsgCodeValue("MF151"));
            }
            else
            {
                // With MinAmount 1000 and Amount 500, MF152 is added, formatted with 1000.
                if (objTransactionDetails.Amount < Convert.ToDouble(dtRule.Rows[0]["MinAmount"]))
                {
                    lstMessages.Add(string.Format(MsgManager.GetMsgCodeValue("MF152"), dtRule.Rows[0]["MinAmount"]));
                }
                // Both rule checks run, so one order can get both MF152 and MF153.
                if (objTransactionDetails.EnrolmentPeriod < Convert.ToInt32(dtRule.Rows[0]["MinInstallments"]))
                {
                    lstMessages.Add(string.Format(MsgManager.GetMsgCodeValue("MF153"), dtRule.Rows[0]["MinInstallments"]));
                }
            }
            // True only when there are no messages. Saving happens only then and only in mode "C";
            // in any other mode the call just validates.
            objGenericResponse.ResponseStatus = lstMessages.Count == 0;
            if (objGenericResponse.ResponseStatus && strOEUIMode == "C")
            {
                // This is SQL text, not a value: the database's local time with fractional
                // seconds, written into LastUpdateTime on every save.
                string strNow = "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')";
                // Each name is a TransactionDetails property, which ExecuteNonQuery binds as
                // @Name.
                string strColumns = "FolioNo, Amount, Frequency, EnrolmentPeriod, RemainingDues, StartingDate, Option";
                // Any mode other than "2", including ModifySTP's "3" and null, inserts a new pair.
                if (objTransactionDetails.TransactionMode == ((int)MFCommon.TransactionMode.ModifyOrder).ToString())
                {
                    // The regex turns each name into "Name = @Name", giving "FolioNo = @FolioNo,
                    // Amount = @Amount, ...". One statement updates both rows of the pair: the
                    // in-leg gets InSchemeCode, the out-leg gets SchemeCode, and both get the
                    // shared columns. A row whose LastUpdateTime no longer equals the value read
                    // with the order is left alone; only a count of zero is reported, as MF154.
                    if (MFCommonMethods.ExecuteNonQuery("UPDATE Orders SET SchemeCode = CASE TransactionSeqNo WHEN @InTransactionSeqNo THEN @InSchemeCode ELSE @SchemeCode END, "
                        + Regex.Replace(strColumns, @"\w+", "$0 = @$0") + ", LastUpdateTime = " + strNow + " WHERE TransactionSeqNo IN (@TransactionSeqNo, @InTransactionSeqNo) AND LastUpdateTime = @LastUpdateTime", strConString, objTransactionDetails) == 0)
                    {
                        lstMessages.Add(MsgManager.GetMsgCodeValue("MF154"));
                        objGenericResponse.ResponseStatus = false;
                    }
                }
                else
                {
                    // Insert adds the columns an update leaves unchanged: sub-type, AMC, exchange,
                    // user and group.
                    strColumns = "SubTransactionType, AMCCode, ExchangeCode, UserId, GroupId, " + strColumns;
                    // This gives "@SubTransactionType, @AMCCode, ..., @Option", then the literal
                    // 'P' for Status and the current time.
                    string strValues = Regex.Replace(strColumns, @"\w+", "@$0") + ", 'P', " + strNow;
                    // BEGIN and COMMIT wrap both inserts. The in-leg is inserted first, so
                    // last_insert_rowid() gives its rowid for the out-leg's InTransactionSeqNo.
                    MFCommonMethods.ExecuteNonQuery("BEGIN; INSERT INTO Orders(TransactionType, SchemeCode, " + strColumns + ", Status, LastUpdateTime) VALUES(@InTransactionType, @InSchemeCode, " + strValues
                        + "); INSERT INTO Orders(TransactionType, SchemeCode, InTransactionSeqNo, " + strColumns + ", Status, LastUpdateTime) VALUES(@TransactionType, @SchemeCode, last_insert_rowid(), " + strValues + "); COMMIT;",
                        strConString, objTransactionDetails);
                }
            }
            return objGenericResponse;
        }
    }

    public static class MFCommonMethods
    {
        /// <summary>
        /// The AMC's other schemes of the plaza group that take the transaction type in.
        /// </summary>
        public static GenericResponse GetAMCWiseSchemeList(string strAMCCode, string strXPlazaGroupId, string strSchemeCode, string strTransactionType, string strConString)
        {
            // The aliases rename the columns to nSchemeCode and sSchemeName. The current scheme is
            // left out, and instr on InTypes keeps only schemes whose InTypes contains the type.
            return GetResponse("SELECT SchemeCode AS nSchemeCode, SchemeName AS sSchemeName FROM Schemes WHERE AMCCode = @p0 AND XPlazaGroupId = @p1 AND SchemeCode <> @p2 AND instr(InTypes, @p3) > 0",
                strConString, strAMCCode, strXPlazaGroupId, strSchemeCode, strTransactionType);
        }

        public static GenericResponse GetGroupList(string strConString)
        {
            return GetResponse("SELECT DISTINCT GroupId FROM Users ORDER BY GroupId", strConString);
        }

        public static GenericResponse GetExchangeList(string strConString)
        {
            return GetResponse("SELECT * FROM Exchanges ORDER BY ExchangeCode", strConString);
        }

        public static GenericResponse GetResponse(string strSql, string strConString, params object[] arrValues)
        {
            // ResponseStatus is always true here; a failing query throws out of GetDataSet instead
            // of setting it false.
            return new GenericResponse { ResponseStatus = true, ResponseDataset = GetDataSet(strSql, strConString, arrValues) };
        }

        /// <summary>
        /// Runs SQL with the values as parameters @p0, @p1, ...
        /// </summary>
        public static DataSet GetDataSet(string strSql, string strConString, params object[] arrValues)
        {
            DataSet dsResult = new DataSet();
            using (SqliteConnection objConnection = new SqliteConnection(strConString))
            {
                SqliteCommand objCommand = new SqliteCommand(strSql, objConnection);
                // The i-th value binds as @pi, so values must come in the order of the @p numbers
                // in the SQL. Null becomes DBNull, which binds as SQL NULL.
                for (int i = 0; i < arrValues.Length; i++)
                {
                    objCommand.Parameters.AddWithValue("@p" + i, arrValues[i] ?? DBNull.Value);
                }
                // Fill opens and closes the connection itself. Each result set of a
                // multi-statement query becomes its own table: Tables[0], Tables[1], and so on.
                new SqliteDataAdapter(objCommand).Fill(dsResult);
            }
            return dsResult;
        }

        /// <summary>
        /// Runs SQL with the order's properties as parameters of their names; returns the rows changed.
        /// </summary>
        public static int ExecuteNonQuery(string strSql, string strConString, TransactionDetails objTransactionDetails)
        {
            using (SqliteConnection objConnection = new SqliteConnection(strConString))
            {
                SqliteCommand objCommand = new SqliteCommand(strSql, objConnection);
                // Every public property is bound whether the SQL uses it or not; null ones bind as
                // NULL.
                foreach (PropertyInfo objProperty in typeof(TransactionDetails).GetProperties())
                {
                    objCommand.Parameters.AddWithValue("@" + objProperty.Name, objProperty.GetValue(objTransactionDetails, null) ?? DBNull.Value);
                }
                // Unlike Fill, ExecuteNonQuery needs the connection open first. The using block
                // closes it.
                objConnection.Open();
                // The count covers every statement in the batch, and the modify path tests it for
                // zero.
                return objCommand.ExecuteNonQuery();
            }
        }
    }
}
