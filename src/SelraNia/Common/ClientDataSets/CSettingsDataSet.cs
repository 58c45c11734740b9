/*
 * Defines a typed DataSet with one table named "UI", holding UserID, Language and DateFormat
 * columns. Its rows come back as UIRow objects with typed getters. The constructor adds the table
 * before any load, so ReadXml (as UserModel calls it) fills this table rather than inventing its
 * own.
 */
using System;
using System.Data;

namespace SelraNia.Common.ClientDataSets
{
    /// <summary>
    /// Typed DataSet of users' client settings.
    /// </summary>
    public class CSettingsDataSet : DataSet
    {
        public CSettingsDataSet()
        {
            DataSetName = "CSettingsDataSet";
            Tables.Add(new UIDataTable());
        }

        public UIDataTable UI
        {
            // Looks the table up by the name "UI" that UIDataTable passes to its base constructor;
            // if the two names differ, this returns null.
            get { return (UIDataTable)Tables["UI"]; }
        }

        public class UIDataTable : DataTable
        {
            public UIDataTable() : base("UI")
            {
                Columns.Add("UserID", typeof(long));
                Columns.Add("Language", typeof(string));
                Columns.Add("DateFormat", typeof(string));
            }

            public UIRow this[int index]
            {
                get { return (UIRow)Rows[index]; }
            }

            protected override Type GetRowType()
            {
                return typeof(UIRow);
            }

            /// <summary>
            /// DataTable builds every new or loaded row through this override, which is why the
            /// indexer's cast to UIRow holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UIRow(builder);
            }
        }

        public class UIRow : DataRow
        {
            internal UIRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Language
            {
                // Casting DBNull to string throws InvalidCastException, so a row read without a
                // Language value fails here.
                get { return (string)this["Language"]; }
            }

            public string DateFormat
            {
                get { return (string)this["DateFormat"]; }
            }
        }
    }
}
