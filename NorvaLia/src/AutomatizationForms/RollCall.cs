/*
 * Holds the whole roster as two related tables and converts it to and from DeputiesList and
 * DeputiesGroup objects. Loading clears both tables, adds a row for each group and member, accepts
 * the changes and keeps AllAsXML as OriginalXML to compare with later. Reading back rebuilds each
 * group from its rows sorted by Order. Initialize must be called once before rows are edited to
 * hook the defaulting of new rows and the single-status rule; calling it again adds the handlers
 * twice. CurrentGroupName supplies the group of new rows and selects the group GetCurrentGroup
 * returns.
 */
using System;
using System.Data;

namespace NorvaLia.AutomatizationForms
{
    /// <summary>
    /// The roster of RollCallForm: table Groups (Name) and table Deputies (one row per member of
    /// a group, with vote flag, one status of Present/Absent/Excused, and a unique Order), joined
    /// by FK_Groups_Deputies.
    /// </summary>
    public class RollCall : DataSet
    {
        public readonly GroupsDataTable Groups = new GroupsDataTable();
        public readonly DeputiesDataTable Deputies = new DeputiesDataTable();
        /// <summary>
        /// Stays empty until a load.
        /// </summary>
        string m_sOriginalXML = String.Empty;

        public RollCall()
        {
            Tables.Add(Groups);
            Tables.Add(Deputies);
            // Adding the relation also creates a foreign-key constraint, so each member's
            // GroupName must already exist in Groups.
            Relations.Add(new DataRelation("FK_Groups_Deputies", Groups.NameColumn, Deputies.GroupNameColumn));
        }

        /// <summary>
        /// Name of the group the form shows; new members are put in it.
        /// </summary>
        public string CurrentGroupName { get; set; }

        /// <summary>
        /// The whole roster with statuses as loaded, to tell whether anything has changed.
        /// </summary>
        public string OriginalXML
        {
            get { return m_sOriginalXML; }
        }

        /// <summary>
        /// The whole roster without statuses, in the form of Groups.xml.
        /// </summary>
        public string MasterAsXML
        {
            // Passing false leaves the statuses out.
            get { return ToDeputiesList().SaveToString(false); }
        }

        public void Initialize()
        {
            // A row created through NewRow starts in the shown group; LoadData overwrites this
            // with the group being loaded.
            Deputies.TableNewRow += (s, e) => e.Row[Deputies.GroupNameColumn] = CurrentGroupName;
            // Ticking one status clears the other two.
            Deputies.ColumnChanged += (s, e) =>
            {
                DataColumn[] status = { Deputies.PresentColumn, Deputies.AbsentColumn, Deputies.ExcusedColumn };
                // Only ticking a status acts. Unticking leaves all three possibly false, and the
                // false values set below re-enter this handler and return at once, so it does not
                // loop.
                if (Array.IndexOf(status, e.Column) < 0 || !true.Equals(e.ProposedValue))
                    return;
                foreach (DataColumn col in status)
                    if (col != e.Column && true.Equals(e.Row[col]))
                        e.Row[col] = false;
            };
        }

        public void LoadDataFromFile(string fileName)
        {
            DeputiesList list = new DeputiesList();
            list.LoadFromFile(fileName);
            LoadData(list);
        }

        /// <summary>
        /// The roster saved with a roll call (xmlMaster), its group replaced by the one saved with
        /// its statuses (xml).
        /// </summary>
        public void LoadDataFromString(string xml, string xmlMaster)
        {
            DeputiesList list = new DeputiesList();
            list.LoadFromString(xmlMaster);
            DeputiesGroup group = new DeputiesGroup();
            group.LoadFromString(xml);
            // Names match without regard to case; the saved group replaces its namesake or is
            // appended if there is none.
            int index = list.FindIndex(g => string.Compare(g.Name, group.Name, true) == 0);
            if (index < 0) list.Add(group);
            else list[index] = group;
            LoadData(list);
        }

        void LoadData(DeputiesList list)
        {
            // Members are cleared before groups because the foreign-key constraint refuses
            // clearing a parent table that still has child rows.
            Deputies.Clear();
            Groups.Clear();
            foreach (DeputiesGroup group in list)
            {
                Groups.Rows.Add(group.Name);
                foreach (Deputy dep in group)
                {
                    // Order is assigned here by auto-increment, so Order follows the list's order
                    // and GetGroup returns members in it.
                    DeputiesRow row = (DeputiesRow)Deputies.NewRow();
                    row[Deputies.DeputieNameColumn] = dep._name;
                    row[Deputies.VotingColumn] = dep._vote;
                    row[Deputies.PresentColumn] = dep.Present;
                    row[Deputies.AbsentColumn] = dep.Absent;
                    row[Deputies.ExcusedColumn] = dep.Excused;
                    row[Deputies.GroupNameColumn] = group.Name;
                    // A name repeated within one group breaks the group-and-name unique constraint
                    // and throws here.
                    Deputies.Rows.Add(row);
                }
            }
            // Marks every loaded row unchanged, so later edits are the only pending changes.
            AcceptChanges();
            // Taken after AcceptChanges, so the snapshot is of the data exactly as loaded.
            m_sOriginalXML = AllAsXML();
        }

        public string AllAsXML()
        {
            return ToDeputiesList().SaveToString(true);
        }

        /// <summary>
        /// The current group's members in Order, statuses as Deputy keeps them.
        /// </summary>
        public DeputiesGroup GetCurrentGroup()
        {
            return GetGroup(CurrentGroupName);
        }

        DeputiesGroup GetGroup(string groupName)
        {
            DeputiesGroup group = new DeputiesGroup(groupName);
            // Selects the group's rows with a filter expression on GroupName, sorted ascending by
            // Order.
            foreach (DataRow row in Deputies.Select(
                string.Format("{0} = '{1}'", Deputies.GroupNameColumn.ColumnName, EZ_Std.DoubleApost(groupName ?? "")),
                Deputies.OrderColumn.ColumnName))
            {
                // The bool casts hold because these columns have defaults and do not allow nulls.
                Deputy dep = new Deputy(row[Deputies.DeputieNameColumn].ToString(), (bool)row[Deputies.VotingColumn]);
                dep.Present = (bool)row[Deputies.PresentColumn];
                dep.Absent = (bool)row[Deputies.AbsentColumn];
                dep.Excused = (bool)row[Deputies.ExcusedColumn];
                group.Add(dep);
            }
            return group;
        }

        DeputiesList ToDeputiesList()
        {
            DeputiesList list = new DeputiesList();
            // A group with no members still yields an empty DeputiesGroup.
            foreach (GroupsRow row in Groups.Select())
                list.Add(GetGroup(row.Name));
            return list;
        }

        public class GroupsDataTable : DataTable
        {
            public readonly DataColumn NameColumn;

            public GroupsDataTable() : base("Groups")
            {
                NameColumn = Columns.Add("Name", typeof(string));
                // The primary key makes group names unique and lets FindByName use Rows.Find; a
                // repeated group name throws when LoadData adds it.
                PrimaryKey = new[] { NameColumn };
            }

            public GroupsRow FindByName(string name)
            {
                // Rows.Find returns null when no group has the name, so the result is null too.
                return (GroupsRow)Rows.Find(name);
            }

            protected override Type GetRowType()
            {
                return typeof(GroupsRow);
            }

            /// <summary>
            /// Overriding row creation makes NewRow produce GroupsRow, so the casts to the typed
            /// rows hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new GroupsRow(builder);
            }
        }

        public class GroupsRow : DataRow
        {
            internal GroupsRow(DataRowBuilder builder) : base(builder) { }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }
        }

        public class DeputiesDataTable : DataTable
        {
            public readonly DataColumn DeputieNameColumn, VotingColumn, PresentColumn, AbsentColumn, ExcusedColumn, OrderColumn, GroupNameColumn;

            public DeputiesDataTable() : base("Deputies")
            {
                // A DBNull default makes the column nullable; any other default makes it required.
                DeputieNameColumn = Column("DeputieName", "Name", typeof(string), DBNull.Value);
                VotingColumn = Column("Voting", "Voting", typeof(bool), true);
                PresentColumn = Column("Present", "Present", typeof(bool), false);
                AbsentColumn = Column("Absent", "Absent", typeof(bool), false);
                ExcusedColumn = Column("Excused", "Excused", typeof(bool), false);
                OrderColumn = Column("Order", "Order", typeof(long), DBNull.Value);
                // The auto-increment numbers rows 1, 2, 3 in the order they are created, and
                // Unique keeps a number from repeating.
                OrderColumn.AutoIncrement = true;
                OrderColumn.AutoIncrementSeed = 1;
                OrderColumn.Unique = true;
                GroupNameColumn = Column("GroupName", "Group", typeof(string), DBNull.Value);
                // A name can appear once per group, while different groups may share a name.
                Constraints.Add(new UniqueConstraint(new[] { GroupNameColumn, DeputieNameColumn }));
            }

            DataColumn Column(string name, string caption, Type type, object defVal)
            {
                DataColumn col = Columns.Add(name, type);
                col.Caption = caption;
                col.DefaultValue = defVal;
                col.AllowDBNull = defVal == DBNull.Value;
                return col;
            }

            protected override Type GetRowType()
            {
                return typeof(DeputiesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DeputiesRow(builder);
            }
        }

        public class DeputiesRow : DataRow
        {
            internal DeputiesRow(DataRowBuilder builder) : base(builder) { }

            public long Order
            {
                get { return (long)this["Order"]; }
                set { this["Order"] = value; }
            }
        }
    }
}
