using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace RALLANOR.CodePlus
{
    public class GenCode
    {
        /// <summary>
        /// This maps a SQL Server type name to the C# type name written into generated code.
        /// Unknown names fall back to "String". The result is compared literally elsewhere
        /// ("String", "System.Guid", "System.Byte[]"), so changing a returned spelling changes which
        /// read/parse code is generated.
        /// </summary>
        private string ChangeToCSharpType(string type)
        {
            string result = string.Empty;
            // Matching runs on the lowered name, so a type reported as "NVarChar" reaches the same
            // branch as "nvarchar".
            switch (type.ToLower())
            {
                case "int":
                    result = "Int32";
                    break;
                case "text":
                    result = "String";
                    break;
                case "bigint":
                    result = "Int64";
                    break;
                // binary, image and timestamp, like varbinary further down, become System.Byte[].
                // The read generators test for exactly that spelling and then emit an "as
                // System.Byte[]" cast, because byte arrays have no Parse method.
                case "binary":
                case "image":
                case "timestamp":
                    result = "System.Byte[]";
                    break;
                case "bit":
                    result = "Boolean";
                    break;
                case "char":
                case "nchar":
                case "ntext":
                case "nvarchar":
                case "varchar":
                    result = "String";
                    break;
                // Both date types become System.DateTime. The presentation generators also check
                // the raw type for datetime and smalldatetime so they can format values with the
                // short date pattern "d".
                case "datetime":
                case "smalldatetime":
                    result = "System.DateTime";
                    break;
                // All four exact-numeric and money types share System.Decimal, so the generated
                // reader code calls System.Decimal.Parse on the text form of the value.
                case "decimal":
                case "money":
                case "numeric":
                case "smallmoney":
                    result = "System.Decimal";
                    break;
                case "float":
                    result = "System.Double";
                    break;
                case "real":
                    result = "System.Single";
                    break;
                case "smallint":
                    result = "Int16";
                    break;
                case "tinyint":
                    result = "System.Byte";
                    break;
                // The read generators match this spelling and emit new System.Guid(text), because
                // the reader value is first turned into its string form.
                case "uniqueidentifier":
                    result = "System.Guid";
                    break;
                case "varbinary":
                    result = "System.Byte[]";
                    break;
                case "Variant":
                    result = "Object";
                    break;
                // Every type not listed here lands in this branch, so such columns are read back
                // with ToString() and assigned straight to a TextBox's Text by the presentation
                // generators.
                default:
                    result = "String";
                    break;
            }
            return result;
        }

        private string GetProcVLength(string type, int length, int xprec, int xscale)
        {
            string result = string.Empty;
            // The lookup uses the lowered name, but callers write item.Type itself before this
            // suffix, so the declared type keeps its original spelling.
            switch (type.ToLower())
            {
                case "int":
                    result = string.Empty;
                    break;
                case "text":
                    result = string.Empty;
                    break;
                case "bigint":
                    result = string.Empty;
                    break;
                case "binary":
                    result = "(" + length.ToString() + ")";
                    break;
                case "bit":
                    result= string.Empty;
                    break;
                case "char":
                    result= "(" + length.ToString() + ")";
                    break;
                case "datetime":
                    result = string.Empty;
                    break;
                case "decimal":
                    // Precision comes before scale, as in T-SQL decimal(p,s). A column with xprec
                    // 18 and xscale 2 gives "(18,2)".
                    result = "(" + xprec.ToString()+","+xscale.ToString()+")";
                    break;
                case "float":
                    result = string.Empty;
                    break;
                case "image":
                    result = string.Empty;
                    break;
                case "money":
                    result = string.Empty;
                    break;
                case "nchar":
                    result = "(" + length.ToString() + ")";
                    break;
                case "ntext":
                    result = string.Empty;
                    break;
                case "numeric":
                    result = "(" + xprec.ToString() + "," + xscale.ToString() + ")";
                    break;
                case "nvarchar":
                    result = "(" + length.ToString() + ")";
                    break;
                case "real":
                    result = string.Empty;
                    break;
                case "smalldatetime":
                    result = string.Empty;
                    break;
                case "smallint":
                    result = string.Empty;
                    break;
                case "smallmoney":
                    result = string.Empty;
                    break;
                case "timestamp":
                    result = string.Empty;
                    break;
                case "tinyint":
                    result = string.Empty;
                    break;
                case "uniqueidentifier":
                    result = string.Empty;
                    break;
                case "varbinary":
                    result = "(" + length.ToString() + ")";
                    break;
                case "varchar":
                    result = "(" + length.ToString() + ")";
                    break;
                default:
                    result= string.Empty;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gives the name of the System.Data.SqlDbType member that generated MakeInParam calls
        /// place after "System.Data.SqlDbType.". Each returned string must therefore be an existing
        /// member name, or the generated C# will not compile. The T-SQL side uses the raw type
        /// together with GetProcVLength instead.
        /// </summary>
        private string GetSqlDataTypeInCSharp(string type)
        {
            string result = string.Empty;
            switch (type.ToLower())
            {
                case "int":
                    result = "Int";
                    break;
                case "text":
                    result = "Text";
                    break;
                case "bigint":
                    result = "BigInt";
                    break;
                case "binary":
                    result = "Binary";
                    break;
                case "bit":
                    result = "Bit";
                    break;
                case "char":
                    result = "Char";
                    break;
                case "datetime":
                    result = "DateTime";
                    break;
                case "decimal":
                    result = "Decimal";
                    break;
                case "float":
                    result = "Float";
                    break;
                case "image":
                    result = "Image";
                    break;
                case "money":
                    result = "Money";
                    break;
                case "nchar":
                    result = "NChar";
                    break;
                case "ntext":
                    result = "NText";
                    break;
                // SqlDbType has no member for numeric, so numeric shares Decimal with decimal.
                case "numeric":
                    result = "Decimal";
                    break;
                case "nvarchar":
                    result = "NVarChar";
                    break;
                case "real":
                    result = "Real";
                    break;
                case "smalldatetime":
                    result = "SmallDateTime";
                    break;
                case "smallint":
                    result = "SmallInt";
                    break;
                case "smallmoney":
                    result = "SmallMoney";
                    break;
                case "timestamp":
                    result = "Timestamp";
                    break;
                case "tinyint":
                    result = "TinyInt";
                    break;
                case "uniqueidentifier":
                    result = "UniqueIdentifier";
                    break;
                case "varbinary":
                    result = "VarBinary";
                    break;
                case "varchar":
                    result = "VarChar";
                    break;
                // Unlisted type names become SqlDbType.Variant here, while ChangeToCSharpType
                // gives the matching C# argument the String type.
                default:
                    result = "Variant";
                    break;
            }
            return result;
        }

        public string GenProcInsert(CheckedListBox list, string tbName, string tbInfo)
        {
            string result = string.Empty;
            string proName = tbName + "_Create";
            // The header is a dashed banner around a purpose line that names tbInfo and a date
            // line. The other procedure generators build the same banner.
            result = "------------------------------------\n";
            result += "--\n";
            result += "--用途：为" + tbInfo + "添加新数据\n";
            // DateTime.Today.ToString("D") gives the current culture's long date. If it throws,
            // the empty catch drops the date line and the finally block still adds the closing
            // "--" line, so the banner keeps its shape.
            try
            {
                result += "--时间：" + System.DateTime.Today.ToString("D") + "\n";
            }
            catch
            {
            }
            finally
            {
                result += "--\n";
            }
            result += "--\n";
            result += "-------------------------------------\n";
            result += "CREATE PROCEDURE dbo." + proName + "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    // Columns come from the ArrayList bound as DataSource, indexed by the same i
                    // as the check state. The item list and the data source must therefore have
                    // the same order and length, and each element must be a DBColumn, or the cast
                    // throws.
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "@" + item.Name + " " + item.Type + this.GetProcVLength(item.Type, item.Length, item.Xprec, item.Xscale) + ",\n";
                }
            }
            // Each parameter line ends with ",\n". Removing the one character at Length - 2
            // deletes the comma of the last line and keeps its newline, so "@Age int,\n" becomes
            // "@Age int\n" before "AS" is appended.
            result = result.Remove(result.Length - 2, 1);
            result += "AS\n";
            result += "begin tran\n";
            result += "insert into " + tbName + " (";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + ",";
                }
            }
            // Drops the comma after the last column name, turning "(Name,Age," into "(Name,Age".
            result = result.Remove(result.Length - 1, 1);
            result += ") values(";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "@" + item.Name + ",";
                }
            }
            // The same trim on the values list yields "values(@Name,@Age" before the closing
            // parenthesis is added.
            result = result.Remove(result.Length - 1, 1);
            result += ")";
            // @@error holds the error number of the statement just run, so the check must come
            // right after the insert. A nonzero value rolls the transaction back, and zero commits
            // it.
            result += "\nif @@error!=0\n\tbegin\n\t\trollback\n\tend\nelse\n\tbegin\n\t\tcommit\n\tend";
            return result;
        }

        public string GenProcUpdate(CheckedListBox list, string tbName, string tbInfo)
        {
            string result = string.Empty;
            string proName = tbName + "_Update";
            result = "------------------------------------\n";
            result += "--\n";
            result += "--用途：为" + tbInfo + "更新数据\n";
            try
            {
                result += "--时间：" + System.DateTime.Today.ToString("D") + "\n";
            }
            catch
            {
            }
            finally
            {
                result += "--\n";
            }
            result += "--\n";
            result += "-------------------------------------\n";
            result += "CREATE PROCEDURE dbo." + proName + "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                result += "@" + item.Name + " " + item.Type + this.GetProcVLength(item.Type, item.Length, item.Xprec, item.Xscale) + ",\n";
            }
            // The trim runs only when at least one parameter line was written. It removes the
            // comma of the last ",\n".
            if (list.Items.Count > 0)
            {
                result = result.Remove(result.Length - 2, 1);
            }
            result += "AS\n";
            result += "begin tran\n";
            result += "update " + tbName + " set ";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + "=@" + item.Name + ",";
                }
            }
            // Drops the trailing comma after the last "col=@col" pair in the SET list.
            if (list.Items.Count > 0)
            {
                result = result.Remove(result.Length - 1, 1);
            }
            result += " where ";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + "=@" + item.Name + " and ";
                }
            }
            // With checked columns the text ends in " and ", whose 5 characters are removed. With
            // none, nothing followed " where ", and removing its 7 characters leaves an update
            // with no WHERE clause, which applies to every row.
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 5, 5);
            }
            else
            {
                result = result.Remove(result.Length - 7, 7);
            }
            // This is the same @@error test as in the insert procedure: a nonzero error number
            // rolls back, and anything else commits.
            result += "\nif @@error!=0\n\tbegin\n\t\trollback\n\tend\nelse\n\tbegin\n\t\tcommit\n\tend";
            return result;
        }

        /// <summary>
        /// Writes a delete procedure whose name and parameters come only from the checked columns,
        /// which act as the key. The name gets "By" plus the first checked column and "And" plus
        /// each later one, so Id and Name checked on Users give Users_DeleteByIdAndName.
        /// GenClassMethodDelete builds the identical suffix for its RunProc call, so the two naming
        /// loops must stay in step.
        /// </summary>
        public string GenProcDelete(CheckedListBox list, string tbName, string tbInfo)
        {
            string result = string.Empty;
            string proName = tbName + "_Delete";
            result = "------------------------------------\n";
            result += "--\n";
            result += "--用途：从" + tbInfo + "表中删除数据\n";
            try
            {
                result += "--时间：" + System.DateTime.Today.ToString("D") + "\n";
            }
            catch
            {
            }
            finally
            {
                result += "--\n";
            }
            result += "--\n";
            result += "-------------------------------------\n";
            // pos counts the checked columns seen so far and picks "By" for the first and "And"
            // for the rest. With no checked column the name stays tbName + "_Delete".
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        proName += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        proName += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            result += "CREATE PROCEDURE dbo." + proName + "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "@" + item.Name + " " + item.Type + this.GetProcVLength(item.Type, item.Length, item.Xprec, item.Xscale) + ",\n";
                }
            }
            // The comma before the last newline is removed only when a checked column produced a
            // parameter line.
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 2, 1);
            }
            result += "AS\n";
            result += "begin tran\n";
            result += "delete from " + tbName + " where ";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + "=@" + item.Name + " and ";
                }
            }
            // A key that ends in " and " loses those 5 characters. With no checked column the 7
            // characters of " where " are removed instead, leaving "delete from " + tbName, which
            // deletes every row.
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 5, 5);
            }
            else
            {
                result = result.Remove(result.Length - 7, 7);
            }
            result += "\nif @@error!=0\n\tbegin\n\t\trollback\n\tend\nelse\n\tbegin\n\t\tcommit\n\tend";
            return result;
        }

        /// <summary>
        /// Writes tbName + "_SelectInfo" plus the By/And suffix of the checked columns, returning
        /// "select *" rows that match every checked column. The script has no transaction block,
        /// unlike the writing procedures. The Select, SelectToDataSet, SelectToArrayList and Init
        /// method generators call this same procedure name.
        /// </summary>
        public string GenProcSelect(CheckedListBox list, string tbName, string tbInfo)
        {
            string result = string.Empty;
            string proName = tbName + "_SelectInfo";
            int pos = 0;
            result = "------------------------------------\n";
            result += "--\n";
            result += "--用途：从" + tbInfo + "表中选择数据\n";
            try
            {
                result += "--时间：" + System.DateTime.Today.ToString("D") + "\n";
            }
            catch
            {
            }
            finally
            {
                result += "--\n";
            }
            result += "--\n";
            result += "-------------------------------------\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        proName += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        proName += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            result += "CREATE PROCEDURE dbo." + proName + "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "@" + item.Name + " " + item.Type + this.GetProcVLength(item.Type, item.Length, item.Xprec, item.Xscale) + ",\n";
                }
            }
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 2, 1);
            }
            result += "AS\n";
            result += "select * from " + tbName + " where ";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + "=@" + item.Name + " and ";
                }
            }
            // With key columns, the trailing " and " is dropped. With none, removing " where "
            // leaves "select * from " + tbName, which returns the whole table.
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 5, 5);
            }
            else
            {
                result = result.Remove(result.Length - 7, 7);
            }
            return result;
        }

        /// <summary>
        /// Same shape as GenProcSelect, but the name is tbName + "_SelectXMLInfo" plus the suffix
        /// and the query ends in FOR XML AUTO. That clause makes SQL Server return the rows as XML
        /// elements named after the table, with the columns as attributes.
        /// GenClassMethodSelectToXmlReader calls this name and reads the result through an
        /// XmlReader.
        /// </summary>
        public string GenProcSelectXML(CheckedListBox list, string tbName, string tbInfo)
        {
            string result = string.Empty;
            string proName = tbName + "_SelectXMLInfo";
            int pos = 0;
            result = "------------------------------------\n";
            result += "--\n";
            result += "--用途：从" + tbInfo + "表中选择数据，生成一个可由xml文档，给xmlReader读取。\n";
            try
            {
                result += "--时间：" + System.DateTime.Today.ToString("D") + "\n";
            }
            catch
            {
            }
            finally
            {
                result += "--\n";
            }
            result += "--\n";
            result += "-------------------------------------\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        proName += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        proName += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            result += "CREATE PROCEDURE dbo." + proName + "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "@" + item.Name + " " + item.Type + this.GetProcVLength(item.Type, item.Length, item.Xprec, item.Xscale) + ",\n";
                }
            }
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 2, 1);
            }
            result += "AS\n";
            result += "select * from " + tbName + " where ";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + "=@" + item.Name + " and ";
                }
            }
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 5, 5);
            }
            else
            {
                result = result.Remove(result.Length - 7, 7);
            }
            // The clause is appended after the WHERE trimming, so it follows the last condition,
            // or the table name when there is no key.
            result += " for xml auto";
            return result;
        }

        /// <summary>
        /// Writes tbName + "_CheckExist" with "Of" instead of "By" before the first checked column,
        /// for example Users_CheckExistOfEmail. The body selects a single value: 1 when a matching
        /// row exists and 0 otherwise. GenClassMethodIsExist builds the same "Of"/"And" suffix to
        /// call it.
        /// </summary>
        public string GenProcExist(CheckedListBox list, string tbName, string tbInfo)
        {
            string result = string.Empty;
            string proName = tbName + "_CheckExist";
            result = "------------------------------------\n";
            result += "--\n";
            result += "--用途：从" + tbInfo + "表中检查是否存在符合条件的记录。\n";
            try
            {
                result += "--时间：" + System.DateTime.Today.ToString("D") + "\n";
            }
            catch
            {
            }
            finally
            {
                result += "--\n";
            }
            result += "--\n";
            result += "-------------------------------------\n";
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        proName += ("Of" + item.Name);
                    }
                    if (pos > 0)
                    {
                        proName += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            result += "CREATE PROCEDURE dbo." + proName + "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "@" + item.Name + " " + item.Type + this.GetProcVLength(item.Type, item.Length, item.Xprec, item.Xscale) + ",\n";
                }
            }
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 2, 1);
            }
            result += "AS\n";
            // EXISTS is true when the inner query yields any row, and SELECT 1 needs no column
            // values. The CASE turns the test into the integer 1 or 0.
            result += "select case when exists (select 1 from " + tbName + " where ";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += item.Name + "=@" + item.Name + " and ";
                }
            }
            // With no checked column, " where " is removed, so the procedure only checks whether
            // the table has any row at all.
            if (list.CheckedItems.Count > 0)
            {
                result = result.Remove(result.Length - 5, 5);
            }
            else
            {
                result = result.Remove(result.Length - 7, 7);
            }
            result += ") then 1 else 0 end";
            return result;
        }

        /// <summary>
        /// Chooses between the two name forms that MakeProperProperty produces. The first member
        /// gives the public property name, and the second gives the private field name with the
        /// "m_" prefix.
        /// </summary>
        private enum PropertyType
        {
            属性, 私有变量
        }

        /// <summary>
        /// Turns a column name into a C# identifier by splitting it on '_'. The property form
        /// capitalizes the first letter of each part and joins them, so "user_name" becomes
        /// "UserName". The field form keeps the first part as it is behind "m_" and capitalizes the
        /// rest, so "user_name" becomes "m_userName" and "UserID" becomes "m_UserID". Fields,
        /// properties, constructor assignments and reader code all derive their names here, so a
        /// column's field and property follow one rule.
        /// </summary>
        private string MakeProperProperty(string normal, PropertyType type)
        {
            string result = string.Empty;
            if (type == PropertyType.属性)
            {
                // Every part must be non-empty, because UpperFirstLetter takes its first
                // character. A name like "a__b" would give an empty middle part.
                string[] sp = normal.Split('_');
                for (int i = 0; i < sp.Length; i++)
                {
                    result += this.UpperFirstLetter(sp[i]);
                }
            }
            else
            {
                string[] sp = normal.Split('_');
                for (int i = 0; i < sp.Length; i++)
                {
                    // Only the first part keeps its case in the field form, so "Order_date"
                    // becomes "m_OrderDate" while its property is "OrderDate".
                    if (i == 0)
                    {
                        result += ("m_" + sp[i]);
                    }
                    else
                    {
                        result += this.UpperFirstLetter(sp[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Upper-cases the first character with the current culture and keeps the rest, so "name"
        /// gives "Name" and "ID" stays "ID". The argument needs at least one character, or
        /// Substring(0, 1) throws.
        /// </summary>
        private string UpperFirstLetter(string letter)
        {
            string result = string.Empty;
            result = letter.Substring(0, 1).ToUpper();
            result += letter.Substring(1, letter.Length - 1);
            return result;
        }

        /// <summary>
        /// Returns true only when the first character is in the ASCII range A to Z; digits, '_' and
        /// accented capitals give false. Callers use it to name the local instance variable: class
        /// "User" yields "user", while class "user" yields "_user", because lowering its first
        /// letter would give back the type name itself. The string must not be empty.
        /// </summary>
        private bool FirstLetterIsUpper(string letter)
        {
            bool result = false;
            char ch = letter.ToCharArray(0,1)[0];
            if (ch >= 'A' && ch <= 'Z')
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Lower-cases only the first character, turning a property name such as "UserName" into
        /// the parameter name "userName" used in generated signatures and MakeInParam calls. The
        /// argument needs at least one character.
        /// </summary>
        private string LowerFirstLetter(string letter)
        {
            string result = string.Empty;
            result = letter.Substring(0, 1).ToLower();
            result += letter.Substring(1, letter.Length - 1);
            return result;
        }

        /// <summary>
        /// This writes one private field per column, followed by its public property. Fields and
        /// properties are gathered apart, so all fields come out before all properties. A column
        /// with a CHName gets a trailing line comment on the field and an XML summary on the
        /// property.
        /// </summary>
        public string GenClassProperty(CheckedListBox list)
        {
            string fields = string.Empty;
            string fieldName = string.Empty;
            string properties = string.Empty;
            for (int i = 0; i < list.Items.Count; i++)
            {
                DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                // The field name is computed once and reused in the declaration and in both
                // accessors, for example "m_userName" for column user_name.
                fieldName = this.MakeProperProperty(col.Name, PropertyType.私有变量);
                fields += "\n\tprivate " + this.ChangeToCSharpType(col.Type) + " " + fieldName + ";";
                fields += col.CHName == string.Empty ? string.Empty : "\t//" + col.CHName;
                if (col.CHName != string.Empty)
                {
                    properties += "\n\t///<summary>\n\t///" + col.CHName + "\n\t///</summary>";
                }
                // The field and the property share the type from ChangeToCSharpType. An nvarchar
                // column user_name therefore yields "private String m_userName;" and a "public
                // String UserName" property wrapping it.
                properties += "\n\tpublic " + this.ChangeToCSharpType(col.Type) + " " + this.MakeProperProperty(col.Name, PropertyType.属性);
                properties += "\n\t{\n\t\tget { return " + fieldName + ";}\n\t\tset { " + fieldName + " = value;}\n\t}";
            }
            // The single newline between the two blocks separates the last field from the first
            // property.
            return fields + "\n" + properties;
        }

        /// <summary>
        /// Writes a constructor that takes one parameter per checked column and stores each one in
        /// its "m_" field. Version 1 names it after className, and version 2 after the last segment
        /// of modelClassName, so "Shop.Model.User" gives User. With user_name checked, the output
        /// is "public User(String userName)" with the body "this.m_userName = userName;".
        /// </summary>
        public string GenClassConstructor(CheckedListBox list, string className, string modelClassName, int version)
        {
            string result = string.Empty;
            string ctorName = string.Empty;
            if (version == 1)
            {
                ctorName = className;
            }
            else if (version == 2)
            {
                ctorName = this.GetDirectClassName(modelClassName);
            }
            result += "\n\tpublic " + ctorName + "(";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                }
            }
            // A trailing comma exists only if a checked column was written. With none, the
            // signature stays "()" and the body is empty.
            if (list.CheckedItems.Count != 0)
            {
                result = result.Remove(result.Length - 1, 1);
            }
            result += ")\n\t{";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    result += "\n\t\tthis." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ";";
                }
            }
            result += "\n\t}";
            return result;
        }

        /// <summary>
        /// Trims surrounding whitespace and returns the part after the last '.', so "
        /// App.Model.User " gives "User". A name without dots comes back unchanged.
        /// </summary>
        private string GetDirectClassName(string fullClassName)
        {
            string[] parts = fullClassName.Trim().Split('.');
            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Writes C# that calls the _Create procedure from GenProcInsert with the unchecked
        /// columns, in that procedure's parameter order. Version 1 emits one Create method that
        /// creates a local Database, calls data.RunProc, then closes and disposes it. Version 2
        /// emits two overloads that call members through Database itself: one takes a value per
        /// column and the other a model object, and both can use ParamsCache. Each returns true
        /// when RunProc's result is not -1.
        /// </summary>
        public string GenClassMethodCreate(CheckedListBox list, string tbName, string className, string classInfo, string modelClassName, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            if (version == 1)
            {
                result = "\n\tpublic bool Create(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (!list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                // The comma is trimmed only when at least one column is unchecked. If all columns
                // are checked, the signature stays "Create()".
                if (list.CheckedItems.Count != list.Items.Count)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (!list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        // MakeInParam receives the "@" name, the SqlDbType member from
                        // GetSqlDataTypeInCSharp, a size and the argument. Only the exact
                        // lowercase types "text" and "ntext" get size 0; other types get their
                        // Length. An nvarchar(50) column user_name produces
                        // data.MakeInParam("@user_name",System.Data.SqlDbType.NVarChar,50,userName).
                        result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," +((col.Type=="text"||col.Type=="ntext")?"0":col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                    }
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};\n";
                // The procedure name is rebuilt as tbName + "_Create" and must equal the name
                // GenProcInsert gives its script.
                result += "\t\tint reval = data.RunProc(\"" + tbName + "_Create\",prams);\n";
                // The Database object is closed and disposed before reval is tested, so it is
                // released on both outcomes.
                result += "\t\tdata.Close();\n\t\tdata.Dispose();\n";
                result += "\t\tif(reval != -1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\tpublic bool Create(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (!list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count != list.Items.Count)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{";
                // With caching on, the generated code first asks ParamsCache for a parameter set
                // keyed by the connection string and the procedure name. On a hit it passes the
                // argument values in column order to AssignParameterValues. On a miss it builds
                // the array and stores it under the same key. Both loops walk the unchecked
                // columns in the same order, so the values passed match the order of the array
                // built on a miss.
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_Create\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (!list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    // cnt, counted by the loop above, sizes the array explicitly. With three
                    // unchecked columns this writes "new SqlParameter[3]{", and C# then requires
                    // exactly three initializer entries, which the next loop writes.
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (!list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_Create\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    // Without caching, the generated method builds a new parameter array on every
                    // call.
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (!list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                result += "\n\t\tint reval = Database.RunProc(\"" + tbName + "_Create\",prams);";
                result += "\n\t\tif(reval != -1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";

                // The second overload reads its values from a model object instead of separate
                // arguments. The variable name comes from the class's short name:
                // "Shop.Model.User" gives "user", and a lowercase class "user" gives "_user".
                result += "\n\n\tpublic bool Create(";
                string modelInstName = (this.FirstLetterIsUpper(this.GetDirectClassName(modelClassName)) ? "" : "_") + this.LowerFirstLetter(this.GetDirectClassName(modelClassName));
                result += modelClassName+" "+modelInstName;
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_Create\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (!list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            // Values are read through the model's public properties, for example
                            // user.UserName, in the same unchecked-column order as the parameters.
                            result += "," +modelInstName+ "." + this.MakeProperProperty(col.Name, PropertyType.属性);
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (!list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + modelInstName+"."+this.MakeProperProperty(col.Name, PropertyType.属性) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_Create\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (!list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," +modelInstName+"."+ this.MakeProperProperty(col.Name, PropertyType.属性) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                result += "\n\t\tint reval = Database.RunProc(\"" + tbName + "_Create\",prams);";
                result += "\n\t\tif(reval != -1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";

            }
            return result;
        }

        /// <summary>
        /// Writes C# that calls the _Update procedure from GenProcUpdate and passes every column,
        /// checked or not, because that procedure declares a parameter for each. Version 1 emits a
        /// parameterless Update that reads this object's properties and returns true only when
        /// RunProc returns 1. Version 2 takes a model instance and returns true for any result
        /// other than -1.
        /// </summary>
        public string GenClassMethodModify(CheckedListBox list, string tbName, string className, string classInfo, string modelClassName, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            if (version == 1)
            {
                result = "\n\tpublic bool Update()\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    // Values come from this.<Property>, for example this.UserName, so the
                    // generated method compiles only inside the class that owns those properties.
                    result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + ",this." + this.MakeProperProperty(col.Name, PropertyType.属性) + "),";
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};\n";
                result += "\t\tint reval = data.RunProc(\"" + tbName + "_Update\",prams);\n";
                result += "\t\tdata.Close();\n\t\tdata.Dispose();\n";
                result += "\t\tif(reval == 1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\tpublic bool Update(";
                string modelInstName = (this.FirstLetterIsUpper(this.GetDirectClassName(modelClassName)) ? "" : "_") + this.LowerFirstLetter(this.GetDirectClassName(modelClassName));
                result += modelClassName+" "+modelInstName;
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_Update\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    // These loops have no check-state test, so cnt equals the number of columns
                    // and the array matches the full parameter list of the update procedure.
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += ","+modelInstName+"." + this.MakeProperProperty(col.Name, PropertyType.属性);
                        cnt++;
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + ","+modelInstName+"." + this.MakeProperProperty(col.Name, PropertyType.属性) + "),";
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_Update\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + ","+modelInstName+"." + this.MakeProperProperty(col.Name, PropertyType.属性) + "),";
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                // Version 2 treats any RunProc result other than -1 as success, while version 1
                // above requires exactly 1.
                result += "\n\t\tint reval = Database.RunProc(\"" + tbName + "_Update\",prams);";
                result += "\n\t\tif(reval != -1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Writes C# that calls the delete procedure from GenProcDelete. The suffix loop repeats
        /// that generator's By/And naming over the checked columns, so Id and Name checked give
        /// RunProc("Users_DeleteByIdAndName", ...). The method's arguments and SqlParameters are
        /// the checked columns only. Version 1 returns true only when RunProc gives 1; version 2
        /// returns true unless it gives -1.
        /// </summary>
        public string GenClassMethodDelete(CheckedListBox list, string tbName, string className, string classInfo, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            // selectMethodPostion holds the By/And suffix. It is shared by the procedure name in
            // the RunProc call and by the ParamsCache key.
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        selectMethodPostion += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                result = "\n\tpublic bool Delete(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                // The trailing comma after the last key argument exists only when at least one
                // column is checked.
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                    }
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};";
                result += "\n\t\tint reval = data.RunProc(\"" + tbName + "_Delete" + selectMethodPostion + "\",prams);";
                result += "\n\t\tdata.Close();\n\t\tdata.Dispose();";
                result += "\n\t\tif(reval == 1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\tpublic bool Delete(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    // The cache key uses the full suffixed procedure name, so each key combination
                    // keeps its own cached parameter set.
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_Delete" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_Delete" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                result += "\n\t\tint reval = Database.RunProc(\"" + tbName + "_Delete" + selectMethodPostion + "\",prams);";
                result += "\n\t\tif(reval != -1)\n\t\t{\n\t\t\treturn true;\n\t\t}\n\t\telse\n\t\t{\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Writes a method that returns the rows of the _SelectInfo procedure, filtered by the
        /// checked columns. Version 1 names the method Select plus the suffix, for example
        /// SelectById, and returns the SqlDataReader. Version 2 names it plain Select and hands the
        /// reader back through an out parameter, so it differs from the other select generators'
        /// Select methods by the type of that out parameter.
        /// </summary>
        public string GenClassMethodSelect(CheckedListBox list, string tbName, string className, string classInfo, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        selectMethodPostion += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                // Putting the suffix into the method name gives each key combination its own
                // method; columns Id and Name give SelectByIdAndName(Int32 id,String name).
                result = "\n\tpublic SqlDataReader Select" + selectMethodPostion + "(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlDataReader reader = null;";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                    }
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};\n";
                // The reader is filled through RunProc's out argument and returned unread, so the
                // caller does the reading.
                result += "\t\tdata.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out reader);\n";
                result += "\t\treturn reader;\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\tpublic void Select(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                // No comma trimming is needed here: the out parameter follows the last key's
                // comma, and with no checked column it is the only parameter.
                result += "out SqlDataReader reader";
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                // Passing reader as an out argument to RunProc counts as assigning it, which C#
                // requires before the method returns.
                result += "\n\t\tDatabase.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out reader);";
                result += "\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Version 1 produces only a single C# line comment instead of a method. Version 2 writes
        /// Select with the checked columns and an out DataSet, calling the same _SelectInfo
        /// procedure and cache key as GenClassMethodSelect.
        /// </summary>
        public string GenClassMethodSelectToDataSet(CheckedListBox list, string tbName, string className, string classInfo, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        selectMethodPostion += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                result = "//SelectToDataSet方法只在Database.cs为V2.0中受支持。";
            }
            // The two version tests are separate ifs. A version other than 1 or 2 returns an empty
            // string.
            if (version == 2)
            {
                result = "\n\tpublic void Select(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                result += "out System.Data.DataSet ds";
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                // The DataSet is assigned through RunProc's out argument, which satisfies the out
                // requirement of the generated method.
                result += "\n\t\tDatabase.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out ds);";
                result += "\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Works like the DataSet variant but calls the _SelectXMLInfo procedure from
        /// GenProcSelectXML, whose FOR XML AUTO output is handed back through an out
        /// System.Xml.XmlReader. Version 1 again yields only a C# line comment.
        /// </summary>
        public string GenClassMethodSelectToXmlReader(CheckedListBox list, string tbName, string className, string classInfo, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        selectMethodPostion += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                result = "//SelectToXmlReader方法只在Database.cs为V2.0中受支持。";
            }
            if (version == 2)
            {
                result = "\n\tpublic void Select(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                result += "out System.Xml.XmlReader xmlReader";
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    // The cache key and the RunProc call both use the _SelectXMLInfo name, which
                    // is separate from the _SelectInfo entries of the other select methods.
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_SelectXMLInfo" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_SelectXMLInfo" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                result += "\n\t\tDatabase.RunProc(\"" + tbName + "_SelectXMLInfo" + selectMethodPostion + "\",prams,out xmlReader);";
                result += "\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Writes a method that runs the _SelectInfo procedure and turns each row into an object
        /// added to an ArrayList. Version 1 returns the list from a method named Select plus the
        /// suffix; it creates className objects and sets their private "m_" fields. Version 2 fills
        /// an out list with modelClassName objects through their public properties. Every column is
        /// read back, checked or not, because the procedure returns select *.
        /// </summary>
        public string GenClassMethodSelectToArrayList(CheckedListBox list, string tbName, string className, string classInfo, string modelClassName, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        selectMethodPostion += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                // The suffix in the method name keeps this version 1 method apart from Select
                // methods built for other key combinations.
                result = "\n\tpublic System.Collections.ArrayList Select" + selectMethodPostion + "(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlDataReader reader = null;";
                result += "\n\t\tSystem.Collections.ArrayList list = new System.Collections.ArrayList();";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                    }
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};\n";
                result += "\t\tdata.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out reader);\n";
                result += "\t\twhile(reader.Read())\n\t\t{";
                // The instance name comes from className here, not from modelClassName: class
                // "Order" gives "order", and class "order" gives "_order".
                string modelInstName = (this.FirstLetterIsUpper(className) ? "" : "_") + this.LowerFirstLetter(className);
                result += "\n\t\t\t" + className + " " + modelInstName + " = new " + className + "();";
                // This loop has no check-state test, so every column in the data source is read
                // from the row by its column name.
                for (int i = 0; i < list.Items.Count; i++)
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    // Each column's read depends on its mapped type. Strings use ToString(), Guids
                    // are constructed from the text, byte arrays are taken as they are, nullable
                    // columns keep the existing value when the reader holds DBNull, and the rest go
                    // through Type.Parse of the text.
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        // Private fields of another instance can be reached only from inside the
                        // same class, so this version 1 code compiles only where the generated
                        // method sits inside className.
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = reader[\"" + col.Name + "\"].ToString();";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Guid")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + "  = new System.Guid(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Byte[]")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = reader[\"" + col.Name + "\"] as System.Byte[];";
                    }
                    else if (col.IsNullAble)
                    {
                        // A nullable int column age produces order.m_age =
                        // reader["age"]==System.DBNull.Value?order.m_age:Int32.Parse(reader["age"].ToString());.
                        // A DBNull value keeps whatever the new instance already held.
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = reader[\"" + col.Name + "\"]==System.DBNull.Value?" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + ":" + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else
                    {
                        // Non-nullable columns go straight to Parse on the text form, for example
                        // Int32.Parse(reader["id"].ToString()). The type name from
                        // ChangeToCSharpType supplies the class whose Parse is called.
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = " + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                }
                result += "\n\t\t\tlist.Add(" + modelInstName + ");";
                result += "\n\t\t}";
                // After the loop, the generated code closes the reader first and then closes and
                // disposes data, before returning the list.
                result += "\n\t\treader.Close();";
                result += "\n\t\tdata.Close();";
                result += "\n\t\tdata.Dispose();";
                result += "\n\t\treturn list;";
                result += "\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\tpublic void Select(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                result += "out System.Collections.ArrayList list";
                result += ")\n\t{";
                result += "\n\t\tSqlDataReader reader = null;";
                // The out list is created before the query runs, so it is assigned even when no
                // row comes back, and the caller then gets an empty list.
                result += "\n\t\tlist = new System.Collections.ArrayList();";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                result += "\n\t\tDatabase.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out reader);\n";
                result += "\t\twhile(reader.Read())\n\t\t{";
                // In version 2 the row objects are of modelClassName, and the variable is named
                // from its short name, so "Shop.Model.User" gives "user".
                string modelInstName = (this.FirstLetterIsUpper(this.GetDirectClassName(modelClassName)) ? "" : "_") + this.LowerFirstLetter(this.GetDirectClassName(modelClassName));
                result += "\n\t\t\t" + modelClassName + " " + modelInstName + " = new " + modelClassName + "();";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = reader[\"" + col.Name + "\"].ToString();";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Guid")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + "  = new System.Guid(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Byte[]")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = reader[\"" + col.Name + "\"] as System.Byte[];";
                    }
                    else if (col.IsNullAble)
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = reader[\"" + col.Name + "\"]==System.DBNull.Value?" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + ":" + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = " + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                }
                result += "\n\t\t\tlist.Add(" + modelInstName + ");";
                result += "\n\t\t}";
                // Version 2 closes only the reader, since it created no local Database object.
                result += "\n\t\treader.Close();";
                result += "\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Writes a method that loads the first row returned by the _SelectInfo procedure for the
        /// checked key columns. Version 1 copies the row into this object's "m_" fields and returns
        /// whether a row was found. Version 2 creates a modelClassName object for an out parameter
        /// instead. Both versions read every column and close the reader on both outcomes.
        /// </summary>
        public string GenClassMethodInit(CheckedListBox list, string tbName, string className, string classInfo, string modelClassName, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        selectMethodPostion += ("By" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                result = "\n\tpublic bool Init(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlDataReader reader = null;";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                    }
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};\n";
                result += "\t\tdata.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out reader);\n";
                // The generated code tests Read with if rather than while, so only the first
                // matching row is loaded and any further rows are ignored.
                result += "\t\tif(reader.Read())\n\t\t{";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        result += "\n\t\t\tthis." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = reader[\"" + col.Name + "\"].ToString();";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Guid")
                    {
                        result += "\n\t\t\tthis." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = new System.Guid(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Byte[]")
                    {
                        result += "\n\t\t\tthis." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = reader[\"" + col.Name + "\"] as System.Byte[];";
                    }
                    else if (col.IsNullAble)
                    {
                        // A DBNull value leaves this object's field at its current value, so Init
                        // keeps a prior value for that column.
                        result += "\n\t\t\tthis." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = reader[\"" + col.Name + "\"]==System.DBNull.Value?this." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + ":" + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else
                    {
                        result += "\n\t\t\tthis." + this.MakeProperProperty(col.Name, PropertyType.私有变量) + " = " + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                }
                // Reader and data are closed and disposed inside each branch, because each branch
                // returns on its own.
                result += "\n\t\t\treader.Close();";
                result += "\n\t\t\tdata.Close();";
                result += "\n\t\t\tdata.Dispose();";
                result += "\n\t\t\treturn true;";
                result += "\n\t\t}\n\t\telse";
                result += "\n\t\t{";
                result += "\n\t\t\treader.Close();";
                result += "\n\t\t\tdata.Close();";
                result += "\n\t\t\tdata.Dispose();";
                result += "\n\t\t\treturn false;";
                result += "\n\t\t}";
                result += "\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\tpublic bool Init(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                string modelInstName = (this.FirstLetterIsUpper(this.GetDirectClassName(modelClassName)) ? "" : "_") + this.LowerFirstLetter(this.GetDirectClassName(modelClassName));
                // The model is returned through an out parameter placed after the key arguments.
                // C# requires it to be assigned on every path, which the else branch does by
                // setting it to null.
                result += "out "+modelClassName+" "+modelInstName;
                result += ")\n\t{";
                result += "\n\t\tSqlDataReader reader = null;";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                result += "\n\t\tDatabase.RunProc(\"" + tbName + "_SelectInfo" + selectMethodPostion + "\",prams,out reader);";
                result += "\n\t\tif(reader.Read())\n\t\t{";
                // The object is created only after Read returns true, so the caller receives null
                // when no row matched.
                result += "\n\t\t\t" + modelInstName + " = new " + modelClassName + "();";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = reader[\"" + col.Name + "\"].ToString();";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Guid")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + "  = new System.Guid(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else if (this.ChangeToCSharpType(col.Type) == "System.Byte[]")
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = reader[\"" + col.Name + "\"] as System.Byte[];";
                    }
                    else if (col.IsNullAble)
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = reader[\"" + col.Name + "\"]==System.DBNull.Value?" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + ":" + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                    else
                    {
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = " + this.ChangeToCSharpType(col.Type) + ".Parse(reader[\"" + col.Name + "\"].ToString());";
                    }
                }
                result += "\n\t\t\treader.Close();";
                result += "\n\t\t\treturn true;";
                result += "\n\t\t}\n\t\telse";
                result += "\n\t\t{";
                result += "\n\t\t\treader.Close();";
                result += "\n\t\t\t" + modelInstName + "=null;";
                result += "\n\t\t\treturn false;";
                result += "\n\t\t}";
                result += "\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Writes a bool IsExist method that calls the _CheckExist procedure from GenProcExist with
        /// the checked columns. Its name suffix uses "Of" for the first column to match that
        /// procedure. Version 1 takes RunProc's int result; version 2 receives an object through an
        /// out argument and casts it to int. Both return true when the value is above 0.
        /// </summary>
        public string GenClassMethodIsExist(CheckedListBox list, string tbName, string className, string classInfo, int version, bool enableCachePrams)
        {
            string result = string.Empty;
            string selectMethodPostion = string.Empty;
            int pos = 0;
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetItemChecked(i))
                {
                    DBColumn item = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (pos == 0)
                    {
                        // "Of" here must match the prefix GenProcExist puts into the procedure
                        // name, or the generated call names a different procedure.
                        selectMethodPostion += ("Of" + item.Name);
                    }
                    if (pos > 0)
                    {
                        selectMethodPostion += ("And" + item.Name);
                    }
                    pos++;
                }
            }
            if (version == 1)
            {
                result = "\n\t///<summary>\n\t///按条件检查数据库中是否已经存在\n\t///</summary>\n\tpublic bool IsExist(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{\n\t\t";
                result += "Database data = new Database();";
                result += "\n\t\tSqlParameter[] prams = {";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += "\n\t\t\t\t\t\tdata.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                    }
                }
                result = result.Remove(result.Length - 1, 1);
                result += "\n\t\t\t\t\t};\n";
                result += "\t\tint reval = data.RunProc(\"" + tbName + "_CheckExist" + selectMethodPostion + "\",prams);\n";
                result += "\t\tif(reval>0)\n\t\t{";
                result += "\n\t\t\tdata.Close();";
                result += "\n\t\t\tdata.Dispose();";
                result += "\n\t\t\treturn true;\n\t\t}";
                result += "\n\t\telse\n\t\t{";
                result += "\n\t\t\tdata.Close();";
                result += "\n\t\t\tdata.Dispose();";
                result += "\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            else if (version == 2)
            {
                result = "\n\t///<summary>\n\t///按条件检查数据库中是否已经存在相同记录\n\t///</summary>\n\tpublic bool IsExist(";
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.GetItemChecked(i))
                    {
                        DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                        result += this.ChangeToCSharpType(col.Type) + " " + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + ",";
                    }
                }
                if (list.CheckedItems.Count > 0)
                {
                    result = result.Remove(result.Length - 1, 1);
                }
                result += ")\n\t{";
                if (enableCachePrams)
                {
                    result += "\n\t\tSqlParameter[] prams = null;";
                    result += "\n\t\tif(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"" + tbName + "_CheckExist" + selectMethodPostion + "\",out prams))";
                    result += "\n\t\t{";
                    result += "\n\t\t\tDatabase.AssignParameterValues(prams";
                    int cnt = 0;
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性));
                            cnt++;
                        }
                    }
                    result += ");";
                    result += "\n\t\t}";
                    result += "\n\t\telse";
                    result += "\n\t\t{";
                    result += "\n\t\t\tprams = new SqlParameter[" + cnt.ToString() + "]{";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t\t};";
                    result += "\n\t\t\tParamsCache.CacheParameterSet(Database.ConnectionString,\"" + tbName + "_CheckExist" + selectMethodPostion + "\",prams);";
                    result += "\n\t\t}";
                }
                else
                {
                    result += "\n\t\tSqlParameter[] prams = {";
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (list.GetItemChecked(i))
                        {
                            DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                            result += "\n\t\t\t\t\t\tDatabase.MakeInParam(\"@" + col.Name + "\",System.Data.SqlDbType." + this.GetSqlDataTypeInCSharp(col.Type) + "," + ((col.Type == "text" || col.Type == "ntext") ? "0" : col.Length.ToString()) + "," + this.LowerFirstLetter(this.MakeProperProperty(col.Name, PropertyType.属性)) + "),";
                        }
                    }
                    result = result.Remove(result.Length - 1, 1);
                    result += "\n\t\t\t\t\t};";
                }
                // reval is declared without a value because RunProc's out argument assigns it.
                result += "\n\t\tobject reval;";
                result += "\n\t\tDatabase.RunProc(\"" + tbName + "_CheckExist" + selectMethodPostion + "\",prams,out reval);\n";
                // The cast is an unboxing conversion, so it succeeds only when the object holds an
                // int. The CASE in the procedure yields the integer 1 or 0.
                result += "\t\tif((int)reval>0)\n\t\t{";
                result += "\n\t\t\treturn true;\n\t\t}";
                result += "\n\t\telse\n\t\t{";
                result += "\n\t\t\treturn false;\n\t\t}\n\t}";
            }
            return result;
        }

        /// <summary>
        /// Maps a control type name to the short prefix used in its ID, for example "TextBox" to
        /// "txt" and "Label" to "lbl", the prefixes the presentation generators put before property
        /// names. Matching is case-sensitive on the exact spellings listed, so "DropDownList" does
        /// not match "Dropdownlist" and falls to the default "cc".
        /// </summary>
        public string GetControlsPrefix(string controlName)
        {
            string result = string.Empty;
            switch (controlName)
            {
                case "TextBox":
                    result = "txt";
                    break;
                case "Button":
                    result = "btn";
                    break;
                case "Label":
                    result = "lbl";
                    break;
                case "RegularExpressionValidator":
                    result = "val";
                    break;
                case "RequiredFieldValidator":
                    result = "rfv";
                    break;
                case "RangeValidator":
                    result = "rng";
                    break;
                case "CustomValidator":
                    result = "cv";
                    break;
                case "ValidationSummary":
                    result = "vs";
                    break;
                case "Dropdownlist":
                    result = "ddl";
                    break;
                case "Usercontrol":
                    result = "ctl";
                    break;
                case "CheckBox":
                    result = "chk";
                    break;
                case "CheckBoxlist":
                    result = "chkl";
                    break;
                case "Hyperlink":
                    result = "hyp";
                    break;
                case "Repeater":
                    result = "rep";
                    break;
                case "Radiobutton":
                    result = "rdo";
                    break;
                case "Radiobuttonlist":
                    result = "rdol";
                    break;
                case "Linkbutton":
                    result = "lnkbtn";
                    break;
                case "Image":
                    result = "img";
                    break;
                case "ImageButton":
                    result = "imgbtn";
                    break;
                case "Listbox":
                    result = "lbx";
                    break;
                case "DataGrid":
                    result = "dg";
                    break;
                case "Datalist":
                    result = "dl";
                    break;
                case "Panel":
                    result = "pel";
                    break;
                default:
                    result = "cc";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes a DataSource property of type object. The getter builds a modelClassName object
        /// from the txt&lt;Property&gt; text boxes of the unchecked columns. The setter casts value
        /// to the model and fills both those text boxes and the matching lbl&lt;Property&gt;
        /// labels. GenPresDataAccessPage emits these same IDs, so both generators must derive them
        /// with MakeProperProperty.
        /// </summary>
        public string GenPresRWDataSource(CheckedListBox list, string modelClassName)
        {
            string result = string.Empty;
            string modelInstName = (this.FirstLetterIsUpper(this.GetDirectClassName(modelClassName)) ? "" : "_") + this.LowerFirstLetter(this.GetDirectClassName(modelClassName));
            result += "\n\tpublic object DataSource";
            result += "\n\t{";
            result += "\n\t\tget";
            result += "\n\t\t{";
            result += "\n\t\t\t" + modelClassName + " " + modelInstName + " = new " + modelClassName + "();";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        // String columns take the box text unchanged.
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = this.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text;";
                    }
                    else
                    {
                        // Non-string columns go through the mapped type's Parse on the box text,
                        // for example Int32.Parse(this.txtAge.Text). Text that fails to parse
                        // makes the getter throw.
                        result += "\n\t\t\t" + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + " = " + this.ChangeToCSharpType(col.Type) + ".Parse(this.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text);";
                    }
                }
            }
            result += "\n\t\t\treturn " + modelInstName + ";";
            result += "\n\t\t}";
            result += "\n\t\tset";
            result += "\n\t\t{";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        // The setter casts value to modelClassName, so assigning an object of
                        // another type makes the cast throw.
                        result += "\n\t\t\tthis.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = ((" + modelClassName + ")value)." + this.MakeProperProperty(col.Name, PropertyType.属性) + ";";
                    }
                    else if (col.Type.ToLower() == "datetime" || col.Type.ToLower() == "smalldatetime")
                    {
                        // datetime and smalldatetime values are shown with the "d" short date
                        // pattern, so the time part is not displayed.
                        result += "\n\t\t\tthis.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = ((" + modelClassName + ")value)." + this.MakeProperProperty(col.Name, PropertyType.属性) + ".ToString(\"d\");";
                    }
                    else
                    {
                        result += "\n\t\t\tthis.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = ((" + modelClassName + ")value)." + this.MakeProperProperty(col.Name, PropertyType.属性) + ".ToString();";
                    }
                }
            }
            // The blank line separates the text box assignments from the label assignments, which
            // repeat the same three formatting cases.
            result += "\n";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        result += "\n\t\t\tthis.lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = ((" + modelClassName + ")value)." + this.MakeProperProperty(col.Name, PropertyType.属性) + ";";
                    }
                    else if (col.Type.ToLower() == "datetime" || col.Type.ToLower() == "smalldatetime")
                    {
                        result += "\n\t\t\tthis.lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = ((" + modelClassName + ")value)." + this.MakeProperProperty(col.Name, PropertyType.属性) + ".ToString(\"d\");";
                    }
                    else
                    {
                        result += "\n\t\t\tthis.lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = ((" + modelClassName + ")value)." + this.MakeProperProperty(col.Name, PropertyType.属性) + ".ToString();";
                    }
                }
            }
            result += "\n\t\t}";
            result += "\n\t}";
            return result;
        }

        /// <summary>
        /// Writes bare assignment lines, with no method around them, that copy a model's properties
        /// into the txt&lt;Property&gt; boxes of the unchecked columns. The lines refer to a
        /// variable named after the model's short class name, such as "user" for "Shop.Model.User",
        /// so they compile only where that variable is in scope. Formatting follows the setter of
        /// GenPresRWDataSource.
        /// </summary>
        public string GenPresSetValue(CheckedListBox list, string modelClassName)
        {
            string result = string.Empty;
            string modelInstName = (this.FirstLetterIsUpper(this.GetDirectClassName(modelClassName)) ? "" : "_") + this.LowerFirstLetter(this.GetDirectClassName(modelClassName));
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    if (this.ChangeToCSharpType(col.Type) == "String")
                    {
                        result += "\n\t\t\tthis.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = " + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + ";";
                    }
                    else if (col.Type.ToLower() == "datetime" || col.Type.ToLower() == "smalldatetime")
                    {
                        result += "\n\t\t\tthis.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = " + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + ".ToString(\"d\");";
                    }
                    else
                    {
                        result += "\n\t\t\tthis.txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + ".Text = " + modelInstName + "." + this.MakeProperProperty(col.Name, PropertyType.属性) + ".ToString();";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an HTML table of ASP.NET controls for the unchecked columns. It has a title row
        /// and a thin colored separator row, then two field cells per row, each holding a caption,
        /// a TextBox txt&lt;Property&gt; and a hidden Label lbl&lt;Property&gt;. Columns of type
        /// "text" get a full-width row with a multiline box instead. pos is the 1-based slot of the
        /// next field: odd means the left cell and even the right, and an even slot closes its row
        /// and opens the next one.
        /// </summary>
        public string GenPresDataAccessPage(CheckedListBox list, string modelClassName)
        {
            string result = string.Empty;
            // Each of the two cells per row takes half the width.
            string tableWidth = "50%";
            // Starting at 1 makes the first field open the first data row.
            int pos = 1;
            // This overload takes bgcolor, align, valign, style, width and height in that order.
            // Empty strings are left out of the tag.
            result = TableCreate(TableElement.TableBegin, string.Empty, string.Empty, "#1E3C7B", string.Empty, "98%", string.Empty);
            result += TableCreate(TableElement.TrBegin);
            // The eight-argument overload adds colspan. The title cell spans both columns and is
            // 35 high.
            result += TableCreate(TableElement.TdBegin, "#1E3C7B", string.Empty, string.Empty, string.Empty, string.Empty, "35", "2");
            result += modelClassName + "的数据显示与处理片断";
            result += TableCreate(TableElement.TdEnd);
            result += TableCreate(TableElement.TrEnd);
            result += TableCreate(TableElement.TrBegin);
            // A colored spacer row, 8 high and spanning both columns, sits under the title.
            result += TableCreate(TableElement.TdBegin, "#517DBF", string.Empty, string.Empty, string.Empty, string.Empty, "8", "2");
            result += TableCreate(TableElement.TdEnd);
            result += TableCreate(TableElement.TrEnd);
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                    // Only the first field opens a row here. Later rows are opened by the
                    // even-slot and text branches right after they close the previous one.
                    if (pos == 1)
                    {
                        result += TableCreate(TableElement.TrBegin);
                    }
                    if (pos % 2 == 0)
                    {
                        if (col.Type == "text")
                        {
                            // The count 2 - (pos - 1) % 2 is the number of empty cells needed to
                            // finish the current row. At an even pos it is 1, filling the right
                            // cell before the full-width row.
                            for (int j = 0; j < 2 - (pos - 1) % 2; j++)
                            {
                                result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty);
                                result += TableCreate(TableElement.TdEnd);
                            }
                            result += TableCreate(TableElement.TrEnd);
                            result += TableCreate(TableElement.TrBegin);
                            result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty, "2");
                            // The caption is CHName when it is set, otherwise the raw column name,
                            // followed by a full-width colon.
                            result += (col.CHName == string.Empty ? col.Name : col.CHName) + "：";
                            result += "<br>";
                            result += "<asp:TextBox ID=txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + " TextMode=MultiLine runat=server Width=550px Height=192px></asp:TextBox><asp:Label ID=lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + " runat=server Visible=False></asp:Label>";
                            result += TableCreate(TableElement.TdEnd);
                            result += TableCreate(TableElement.TrEnd);
                            result += TableCreate(TableElement.TrBegin);
                            // Setting pos to 2 makes the increment below give 3, an odd left slot
                            // in the row just opened. It cannot return to 1, which would open a
                            // second row.
                            pos = 2;
                        }
                        else
                        {
                            // A normal field in the right slot completes the row, which is closed
                            // and followed by a new row for the next pair.
                            result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty);
                            result += (col.CHName == string.Empty ? col.Name : col.CHName) + "：";
                            result += "<br>";
                            result += "<asp:TextBox ID=txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + " runat=server width=168px></asp:TextBox><asp:Label id=lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + " runat=server Visible=False></asp:Label>";
                            result += TableCreate(TableElement.TdEnd);
                            result += TableCreate(TableElement.TrEnd);
                            result += TableCreate(TableElement.TrBegin);
                        }
                    }
                    else
                    {
                        if (col.Type == "text")
                        {
                            // In the odd branch (pos - 1) % 2 is 0, so two empty cells go into the
                            // currently open, empty row before the full-width row starts.
                            for (int j = 0; j < 2 - (pos - 1) % 2; j++)
                            {
                                result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty);
                                result += TableCreate(TableElement.TdEnd);
                            }
                            result += TableCreate(TableElement.TrEnd);
                            result += TableCreate(TableElement.TrBegin);
                            result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty, "2");
                            result += (col.CHName == string.Empty ? col.Name : col.CHName) + "：";
                            result += "<br>";
                            result += "<asp:TextBox id=txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + " TextMode=MultiLine runat=server Width=550px Height=192px></asp:TextBox><asp:Label id=lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + " runat=server Visible=False></asp:Label>";
                            result += TableCreate(TableElement.TdEnd);
                            result += TableCreate(TableElement.TrEnd);
                            result += TableCreate(TableElement.TrBegin);
                            // As in the even branch, pos becomes 2 and then 3, so the next field
                            // lands in the left cell of the row opened just above.
                            pos = 2;
                        }
                        else
                        {
                            // A normal field in the left slot leaves the row open for the next
                            // field.
                            result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty);
                            result += (col.CHName == string.Empty ? col.Name : col.CHName) + "：";
                            result += "<br>";
                            result += "<asp:TextBox id=txt" + this.MakeProperProperty(col.Name, PropertyType.属性) + " runat=server width=168px></asp:TextBox><asp:Label id=lbl" + this.MakeProperProperty(col.Name, PropertyType.属性) + " runat=server Visible=False></asp:Label>";
                            result += TableCreate(TableElement.TdEnd);
                        }
                    }
                    pos++;
                }
            }
            // Finishes the last row. If pos is even, one field sits alone and one empty cell is
            // added; if pos is odd, the open row is empty and gets two. With three normal fields
            // pos ends at 4, so one filler cell completes the second row.
            for (int j = 0; j < 2 - (pos - 1) % 2; j++)
            {
                result += TableCreate(TableElement.TdBegin, "#EBF0F9", string.Empty, string.Empty, "DataTableTd", tableWidth, string.Empty);
                result += TableCreate(TableElement.TdEnd);
            }
            result += TableCreate(TableElement.TrEnd);
            result += TableCreate(TableElement.TableEnd);
            return result;
        }


        /// <summary>
        /// Selects which tag TableCreate writes. Every overload switches on the member name, not on
        /// its number.
        /// </summary>
        private enum TableElement
        {
            TableBegin = 0,
            TrBegin,
            TdBegin,
            TrEnd,
            TdEnd,
            TableEnd
        }

        /// <summary>
        /// Writes one table tag, appending each non-empty attribute in a fixed order with its value
        /// unquoted. For TdBegin with bgcolor "#EBF0F9", style "DataTableTd", width "50%" and
        /// colspan "2", it returns "\n&lt;td bgColor=#EBF0F9 style=DataTableTd width=50%
        /// colspan=2&gt;". Closing tags ignore the attributes, and every tag except TableBegin
        /// starts with a newline.
        /// </summary>
        private string TableCreate(TableElement te, string bgcolor, string align, string valign, string style, string width, string height, string colspan)
        {
            string result = string.Empty;
            string arg = string.Empty;
            if (bgcolor != string.Empty)
            {
                arg += " bgColor=" + bgcolor;
            }
            if (align != string.Empty)
            {
                arg += " align=" + align;
            }
            if (valign != string.Empty)
            {
                arg += " valign=" + valign;
            }
            if (style != string.Empty)
            {
                arg += " style=" + style;
            }
            if (width != string.Empty)
            {
                arg += " width=" + width;
            }
            if (height != string.Empty)
            {
                arg += " height=" + height;
            }
            if (colspan != string.Empty)
            {
                arg += " colspan=" + colspan;
            }
            switch (te)
            {
                case TableElement.TableBegin:
                    // The table tag fixes border, cellspacing and cellpadding at 0 ahead of any
                    // extra attributes.
                    result = "<table border=0 cellspacing=0 cellpadding=0" + arg + ">";
                    break;
                case TableElement.TrBegin:
                    result = "\n<tr" + arg + ">";
                    break;
                case TableElement.TdBegin:
                    result = "\n<td" + arg + ">";
                    break;
                case TableElement.TdEnd:
                    result = "\n</td>";
                    break;
                case TableElement.TrEnd:
                    result = "\n</tr>";
                    break;
                case TableElement.TableEnd:
                    result = "\n</table>";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same as the overload above without colspan. GenPresDataAccessPage uses it for the table
        /// tag and for the half-width cells.
        /// </summary>
        private string TableCreate(TableElement te, string bgcolor, string align, string valign, string style, string width, string height)
        {
            string result = string.Empty;
            string arg = string.Empty;
            if (bgcolor != string.Empty)
            {
                arg += " bgColor=" + bgcolor;
            }
            if (align != string.Empty)
            {
                arg += " align=" + align;
            }
            if (valign != string.Empty)
            {
                arg += " valign=" + valign;
            }
            if (style != string.Empty)
            {
                arg += " style=" + style;
            }
            if (width != string.Empty)
            {
                arg += " width=" + width;
            }
            if (height != string.Empty)
            {
                arg += " height=" + height;
            }
            switch (te)
            {
                case TableElement.TableBegin:
                    result = "<table border=0 cellspacing=0 cellpadding=0" + arg + ">";
                    break;
                case TableElement.TrBegin:
                    result = "\n<tr" + arg + ">";
                    break;
                case TableElement.TdBegin:
                    result = "\n<td" + arg + ">";
                    break;
                case TableElement.TdEnd:
                    result = "\n</td>";
                    break;
                case TableElement.TrEnd:
                    result = "\n</tr>";
                    break;
                case TableElement.TableEnd:
                    result = "\n</table>";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes only bgcolor, style and height, in that order, on the same set of tags.
        /// </summary>
        private string TableCreate(TableElement te, string bgcolor, string style, string height)
        {
            string result = string.Empty;
            string arg = string.Empty;
            if (bgcolor != string.Empty)
            {
                arg += " bgColor=" + bgcolor;
            }
            if (style != string.Empty)
            {
                arg += " style=" + style;
            }
            if (height != string.Empty)
            {
                arg += " height=" + height;
            }
            switch (te)
            {
                case TableElement.TableBegin:
                    result = "<table border=0 cellspacing=0 cellpadding=0" + arg + ">";
                    break;
                case TableElement.TrBegin:
                    result = "\n<tr" + arg + ">";
                    break;
                case TableElement.TdBegin:
                    result = "\n<td" + arg + ">";
                    break;
                case TableElement.TdEnd:
                    result = "\n</td>";
                    break;
                case TableElement.TrEnd:
                    result = "\n</tr>";
                    break;
                case TableElement.TableEnd:
                    result = "\n</table>";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes bare tags with no attributes. GenPresDataAccessPage uses it for row starts and
        /// for closing tags.
        /// </summary>
        private string TableCreate(TableElement te)
        {
            string result = string.Empty;
            switch (te)
            {
                case TableElement.TableBegin:
                    result = "<table border=0 cellspacing=0 cellpadding=0>";
                    break;
                case TableElement.TrBegin:
                    result = "\n<tr>";
                    break;
                case TableElement.TdBegin:
                    result = "\n<td>";
                    break;
                case TableElement.TdEnd:
                    result = "\n</td>";
                    break;
                case TableElement.TrEnd:
                    result = "\n</tr>";
                    break;
                case TableElement.TableEnd:
                    result = "\n</table>";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes one UPDATE per column, checked or not, that replaces NULLs with a default. The
        /// default is 0 for int, decimal, float, numeric, bigint and bit, and an empty string for
        /// every other type. Each statement is followed by "go", the batch separator read by SQL
        /// Server client tools, so each update runs as its own batch. For column Age of type int on
        /// Users, the output is "update Users set Age=ISNULL(Age,0) where Age is null".
        /// </summary>
        public string ReplaceAllColumnsNull(CheckedListBox list, string tbName)
        {
            string result = string.Empty;
            for (int i = 0; i < list.Items.Count; i++)
            {
                DBColumn col = (DBColumn)((System.Collections.ArrayList)list.DataSource)[i];
                // This type test compares the exact, case-sensitive type name, unlike the lowered
                // matching in the type helpers.
                if (col.Type == "int" || col.Type == "decimal" || col.Type == "float" || col.Type == "numeric" || col.Type == "bigint" || col.Type == "bit")
                {
                    // The WHERE limits the update to NULL rows, so ISNULL there always yields the
                    // default.
                    result += "update " + tbName + " set " + col.Name + "=ISNULL(" + col.Name + ",0) where " + col.Name + " is null\ngo\n";
                }
                else
                {
                    result += "update " + tbName + " set " + col.Name + "=ISNULL(" + col.Name + ",'') where " + col.Name + " is null\ngo\n";
                }
            }
            return result;
        }
    }
}
