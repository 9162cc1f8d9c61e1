/*
 * Compares a source and a target database schema and records, for each table, column, default
 * constraint, index and foreign key, whether it must be created, altered, renamed or dropped. The
 * constructor first normalizes both schemas in place, then pairs tables, and each TableState pairs
 * its own child objects and links them by the columns they use. Objects are paired by a signature,
 * an optional name and a JSON snapshot of their properties. Differences in the snapshot mark an
 * alter, and differences in the exact name mark a rename. A dependency graph between columns,
 * indexes, default constraints and foreign keys lets a drop cascade to whatever uses the dropped
 * object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using TalvaRel.Data.Database.Schema;
using TalvaRel.Data.Database.Scripting.Provider;
using static TalvaRel.Data.iDatabase.Table;
using Newtonsoft.Json.Linq;

namespace TalvaRel.Data.Database.Scripting {
    public class ChangeScriptHelperBase {
        /// <summary>
        /// Set of flags describing what must happen to one object; several may be set together, for
        /// example a target-only object gets both Drop and DropOptional.
        /// </summary>
        public class ChangeAction {
            /// <summary>
            /// True only while no other flag is set, so it reflects later changes made through the
            /// setters or SetDrop.
            /// </summary>
            public bool None => !(Create || Alter || ChangeName || Drop || DropOptional);
            public bool Create { get; set; }
            public bool Alter { get; set; }
            public bool ChangeName { get; set; }
            public bool Drop { get; set; }
            public bool DropOptional { get; set; }

            /// <summary>
            /// Lists the set flags joined by commas, for example "Drop, DropOptional", or just
            /// "None" when nothing is set.
            /// </summary>
            public override string ToString() {
                return string.Join(", ", new string[] {
                    None ? "None" : "",
                    Create ? "Create" : "",
                    Alter ? "Alter" : "",
                    ChangeName ? "ChangeName" : "",
                    Drop ? "Drop" : "",
                    DropOptional ? "DropOptional" : ""
                }.Where(e => e != ""));
            }

            /// <summary>
            /// Turns any planned action into a plain drop; clearing DropOptional here means
            /// WhereDrop will include the object.
            /// </summary>
            public void SetDrop() {
                ChangeName =
                Alter =
                Create =
                DropOptional = false;

                Drop = true;
            }

            /// <summary>
            /// Marks the object to be dropped and recreated instead of altered or renamed;
            /// DropOptional is left as it was.
            /// </summary>
            public void SetDropCreate() {
                ChangeName =
                Alter = false;

                Drop =
                Create = true;
            }
        }
        /// <summary>
        /// Holds one schema object together with the values used to pair it with its counterpart
        /// and the snapshot used to detect alterations.
        /// </summary>
        public class ObjectInfo<T> where T : class {
            public readonly T Subject;
            public readonly string Signature;
            public readonly string NameForMatch;
            public readonly bool IgnoreNameMatch;
            public readonly string ActualName;
            public readonly JObject Meta;
            public ObjectInfo(T subject, string sig, string nameForMatch, bool ignoreNameMatch, string actualName, JObject meta) {
                Subject = subject;
                Signature = sig;
                // Blank names are stored as null: a null NameForMatch makes MatchInfo ignore
                // names, and a null ActualName on the source side prevents a rename.
                NameForMatch = string.IsNullOrWhiteSpace(nameForMatch) ? null : nameForMatch;
                IgnoreNameMatch = ignoreNameMatch;

                ActualName = string.IsNullOrWhiteSpace(actualName) ? null : actualName;
                Meta = meta;
            }
            public override string ToString() => Subject.ToString();
        }
        /// <summary>
        /// Lets the dependency sets and cascades treat migration states of different object kinds
        /// alike.
        /// </summary>
        public interface IMigrationInfo {
            ChangeAction ChangeAction { get; }
            bool SourceOnly { get; }
            bool TargetOnly { get; }
        }
        /// <summary>
        /// Implemented by objects that reference columns, so that dropping a column can reach them.
        /// </summary>
        public interface IDependsOnColumns : IMigrationInfo {
            MigrationInfo<ColumnState, Column>.HashSet DependsOnColumns { get; }
        }
        public interface IDependsOnIndexes : IMigrationInfo {
            MigrationInfo<IndexState, Index>.HashSet DependsOnIndexes { get; }
        }
        /// <summary>
        /// Base for every per-object state; M is the concrete subclass itself so the nested List
        /// and HashSet hold that subclass.
        /// </summary>
        public class MigrationInfo<M, T> : IMigrationInfo where M : MigrationInfo<M, T> where T : class {
            protected readonly ChangeScriptHelperBase helper;
            public ObjectInfo<T> SourceInfo { get; }
            public ObjectInfo<T> TargetInfo { get; }
            public T Source { get; }
            public T Target { get; }

            /// <summary>
            /// A missing target means the object exists only in the source, and a missing source
            /// means it exists only in the target.
            /// </summary>
            public bool SourceOnly => Target == null;
            public bool TargetOnly => Source == null;

            public ChangeAction ChangeAction { get; } = new ChangeAction();

            public MigrationInfo(ChangeScriptHelperBase helper, ObjectInfo<T> source, ObjectInfo<T> target) {
                this.helper = helper;
                SourceInfo = source;
                TargetInfo = target;
                Source = source?.Subject;
                Target = target?.Subject;

                // An object present only in the source has to be created.
                if(SourceInfo != null && TargetInfo == null) {
                    ChangeAction.Create = true;
                    return;
                }
                // An object present only in the target is dropped, but DropOptional keeps it out
                // of WhereDrop unless something clears that flag later.
                if(TargetInfo != null && SourceInfo == null) {
                    ChangeAction.Drop =
                    ChangeAction.DropOptional = true;
                    return;
                }

                // Compares the JSON snapshots built by GetObjectMeta, so only properties kept in
                // the snapshot can cause an alter.
                if(!JToken.DeepEquals(SourceInfo.Meta, TargetInfo.Meta)) {
                    ChangeAction.Alter = true;
                }
                // Uses ordinal comparison, so a case-only difference counts: source "UserId"
                // paired with target "userid" marks ChangeName.
                if(SourceInfo.ActualName != null && SourceInfo.ActualName != TargetInfo.ActualName) {
                    ChangeAction.ChangeName = true;
                }
            }
            public virtual void Drop() => ChangeAction.SetDrop();

            /// <summary>
            /// Lets code that walks both sides pick the source info or the target info with one
            /// flag; the result is null on the side where the object is missing.
            /// </summary>
            public ObjectInfo<T> PickInfo(bool fromSource) => fromSource ? SourceInfo : TargetInfo;
            public override string ToString() {
                if(SourceInfo != null && TargetInfo == null) {
                    return $"{ChangeAction} | SOURCE: {Source}";
                }
                if(TargetInfo != null && SourceInfo == null) {
                    return $"{ChangeAction} | TARGET: {Target}";
                }
                return $"{ChangeAction} | SOURCE: {Source} | TARGET: {Target}";
            }
            /// <summary>
            /// List of migration states with filters for each kind of planned action.
            /// </summary>
            public class List : System.Collections.Generic.List<M> {
                public IEnumerable<M> WhereCreate() => this.Where(e => e.ChangeAction.Create);
                public IEnumerable<M> WhereAlter() => this.Where(e => e.ChangeAction.Alter);
                public IEnumerable<M> WhereChangeName() => this.Where(e => e.ChangeAction.ChangeName);
                /// <summary>
                /// Optional drops are left out, so a target-only object appears here only after
                /// SetDrop or after its DropOptional flag is cleared.
                /// </summary>
                public IEnumerable<M> WhereDrop() => this.Where(e => e.ChangeAction.Drop && !e.ChangeAction.DropOptional);
            }
            public class HashSet : System.Collections.Generic.HashSet<M>{ }
        }

        /// <summary>
        /// State of one column, holding the indexes, foreign keys and default constraints that use
        /// it, so that a drop can reach them.
        /// </summary>
        public class ColumnState : MigrationInfo<ColumnState, Column>{
            public TableState Table { get; }
            public MigrationInfo<IndexState, Index>.HashSet IndexDependants { get; } = new MigrationInfo<IndexState, Index>.HashSet();
            public MigrationInfo<ForeignKeyState, ForeignKey>.HashSet ForeignKeyDependants { get; } = new MigrationInfo<ForeignKeyState, ForeignKey>.HashSet();
            public MigrationInfo<DefaultConstraintState, DefaultConstraintState.State>.HashSet DefaultConstraintDependants { get; set; } = new MigrationInfo<DefaultConstraintState, DefaultConstraintState.State>.HashSet();

            public ColumnState(ChangeScriptHelperBase helper, TableState table, ObjectInfo<Column> source, ObjectInfo<Column> target) : base(helper, source, target) {
                Table = table;
            }
            /// <summary>
            /// Returns all three dependant kinds as one sequence through the shared interface.
            /// </summary>
            public IEnumerable<IDependsOnColumns> GetDependants() {
                return IndexDependants.Cast<IDependsOnColumns>().Concat(DefaultConstraintDependants).Concat(ForeignKeyDependants);
            }

            /// <summary>
            /// Dropping a column also drops every index, default constraint and foreign key linked
            /// to it, each through its own Drop override.
            /// </summary>
            public override void Drop() {
                base.Drop();

                foreach(var index in IndexDependants) {
                    index.Drop();
                }
                foreach(var constraint in DefaultConstraintDependants) {
                    constraint.Drop();
                }
                foreach(var fk in ForeignKeyDependants) {
                    fk.Drop();
                }
            }
        }
        /// <summary>
        /// State of one index, tracking the columns it uses and the foreign keys linked to it.
        /// </summary>
        public class IndexState : MigrationInfo<IndexState, Index>, IDependsOnColumns {
            public TableState Table { get; }
            public MigrationInfo<ForeignKeyState, ForeignKey>.HashSet ForeignKeyDependants { get; } = new MigrationInfo<ForeignKeyState, ForeignKey>.HashSet();

            public MigrationInfo<ColumnState, Column>.HashSet DependsOnColumns { get; } = new MigrationInfo<ColumnState, Column>.HashSet();
            public IndexState(ChangeScriptHelperBase helper, TableState table, ObjectInfo<Index> source, ObjectInfo<Index> target) : base(helper, source, target) {
                Table = table;
            }
            public IEnumerable<IDependsOnIndexes> GetDependants() {
                return ForeignKeyDependants.Cast<IDependsOnIndexes>();
            }

            /// <summary>
            /// Dropping an index cascades to the foreign keys linked to it by
            /// SetForeignKeyDependencies.
            /// </summary>
            public override void Drop() {
                base.Drop();

                foreach(var fk in ForeignKeyDependants) {
                    fk.Drop();
                }
            }
        }
        /// <summary>
        /// State of one foreign key, linked both to its columns and to the referenced index.
        /// </summary>
        public class ForeignKeyState : MigrationInfo<ForeignKeyState, ForeignKey>, IDependsOnColumns, IDependsOnIndexes {
            public TableState Table { get; }

            public MigrationInfo<IndexState, Index>.HashSet DependsOnIndexes { get; } = new MigrationInfo<IndexState, Index>.HashSet();
            public MigrationInfo<ColumnState, Column>.HashSet DependsOnColumns { get; } = new MigrationInfo<ColumnState, Column>.HashSet();

            public ForeignKeyState(ChangeScriptHelperBase helper, TableState table, ObjectInfo<ForeignKey> source, ObjectInfo<ForeignKey> target) : base(helper, source, target) {
                Table = table;
            }
        }
        /// <summary>
        /// State of one default constraint, tied to a single column of its table.
        /// </summary>
        public class DefaultConstraintState : MigrationInfo<DefaultConstraintState, DefaultConstraintState.State>, IDependsOnColumns {
            public TableState Table { get; }
            /// <summary>
            /// The column found in the constructor; it is the first and only entry the constructor
            /// adds to DependsOnColumns.
            /// </summary>
            public ColumnState ForColumn => DependsOnColumns.FirstOrDefault();
            public MigrationInfo<ColumnState, Column>.HashSet DependsOnColumns { get; } = new MigrationInfo<ColumnState, Column>.HashSet();
            public DefaultConstraintState(ChangeScriptHelperBase helper, TableState table, ObjectInfo<State> source, ObjectInfo<State> target) : base(helper, source, target) {
                Table = table;

                // Looks up the owning column by a case-insensitive name match on either side,
                // which requires the table's Columns to be filled before default constraints are
                // compared.
                var cCol = table.Columns.FirstOrDefault(c => (Source != null && c.Source != null && MatchName(c.Source.Name, Source.ColumnName)) || (Target != null && c.Target != null && MatchName(c.Target.Name, Target.ColumnName)));
                cCol.DefaultConstraintDependants.Add(this);
                DependsOnColumns.Add(cCol);
            }
            public class State {
                public string ColumnName { get; set; }
                public string ConstraintName { get; set; }
                public string DefaultValue { get; set; }
            }
        }
        /// <summary>
        /// State of one table, pairing its columns, default constraints, indexes and foreign keys
        /// when it is constructed.
        /// </summary>
        public class TableState : MigrationInfo<TableState, TableSchema> {
            public MigrationInfo<ColumnState, Column>.List Columns { get; } = new MigrationInfo<ColumnState, Column>.List();
            public MigrationInfo<IndexState, Index>.List Indexes { get; } = new MigrationInfo<IndexState, Index>.List();
            public MigrationInfo<ForeignKeyState, ForeignKey>.List ForeignKeys { get; } = new MigrationInfo<ForeignKeyState, ForeignKey>.List();
            public MigrationInfo<DefaultConstraintState, DefaultConstraintState.State>.List DefaultConstraints { get; } = new MigrationInfo<DefaultConstraintState, DefaultConstraintState.State>.List();

            /// <summary>
            /// The local functions below run in a fixed order at the end of this constructor:
            /// columns, default constraints, indexes, optional-drop checks, foreign keys, then
            /// column dependants.
            /// </summary>
            public TableState(ChangeScriptHelperBase helper, ObjectInfo<TableSchema> source, ObjectInfo<TableSchema> target) : base(helper, source, target) {
                // Builds infos for a child collection on both sides and pairs them; a side without
                // a table contributes an empty collection.
                SetComparison<ObjectInfo<T>, ObjectInfo<T>> CompareCollection<T>(Func<TableSchema, IEnumerable<T>> getCollection, Func<T, bool, ObjectInfo<T>> getInfo) where T : class {
                    return ObjectInfoCompare(
                        GetCollection(Source, getCollection),
                        GetCollection(Target, getCollection),
                        getInfo
                    );
                }
                // Columns are paired by name alone, since their signature is null on both sides
                // and MatchName treats two nulls as equal.
                void CompareColumns() {
                    var comparison = CompareCollection(t => t.Columns, GetColumnInfo);
                    Columns.AddRange(GetPairList(comparison, (l, r) => new ColumnState(helper, this, l, r)));
                }
                // Drops location, order and default-value properties from the snapshot, so those
                // cannot mark a column as altered; the identity flag is written as a string
                // compared against the table's identity column on the same side.
                ObjectInfo<Column> GetColumnInfo(Column e, bool isSource) => GetInfo(e, null, e.Name, false, e.Name, "TableSchema", "TableName", "Name", "Ordinal", "HasDefaultValue", "DefaultValue", "IsIdentityColumn=" + MatchName(e.Name, (isSource ? Source : Target)?.IdentityColumn?.Name));

                // Builds one State per default constraint, taking the default value from the
                // column of the same name, and pairs states by column name since the signature is
                // that name and name matching is skipped.
                void CompareDefaultConstraints() {
                    var comparison = CompareCollection(t => t.ColumnDefaultConstraints.Select(e => new DefaultConstraintState.State {
                        ColumnName = e.ColumnName,
                        ConstraintName = e.ConstraintName,
                        DefaultValue = t.Columns.FirstOrDefault(c => c.Name == e.ColumnName)?.DefaultValue
                    }), (e, isSource) => GetInfo(e, e.ColumnName, e.ColumnName, true, e.ConstraintName, "ConstraintName"));
                    // The constraint name is taken out of the snapshot and kept only as the actual
                    // name, so a different name marks ChangeName rather than Alter.
                    DefaultConstraints.AddRange(GetPairList(comparison, (l, r) => new DefaultConstraintState(helper, this, l, r)));
                }

                // Indexes are paired by type signature, and by name unless the index is
                // system-named or primary or clustered; FileGroup is taken out of the snapshot
                // only when the options ask to ignore it, and the empty string given otherwise
                // removes nothing.
                void CompareIndexes() {
                    var indexes = CompareCollection(t => t.Indexes, (e, isSource) => GetInfo(
                        e,
                        e.TypeSignature(),
                        e.IndexName(),
                        e.IsSystemNamed || e.IsPrimaryOrClustered(),
                        isSource ? e.IndexName() : e.Name,
                        "TableSchema", "TableName", "Name", "IsSystemNamed", "Ordinal", helper.Options.IgnoreIndexFilegroup ? "FileGroup" : ""
                    ));
                    {
                        // Indexes still unpaired, other than primary or clustered ones, are
                        // grouped by their snapshot, so indexes that differ only in removed
                        // properties such as Name end up in the same group.
                        var left = indexes.LeftOnly.Where(e => !e.Subject.IsPrimaryOrClustered()).GroupBy(e => e.Meta, JToken.EqualityComparer);
                        var right = indexes.RightOnly.Where(e => !e.Subject.IsPrimaryOrClustered()).GroupBy(e => e.Meta, JToken.EqualityComparer);

                        // Pairs groups with equal snapshots and then pairs their members by
                        // position: three source and two target indexes with the same snapshot
                        // give two pairs, and one source index stays to be created.
                        foreach(var dupleIndex in left.Join(
                            right,
                            ll => ll.Key,
                            rr => rr.Key,
                            (ll, rr) => from i in Enumerable.Range(0, Math.Min(ll.Count(), rr.Count()))
                                        select (l: ll.ElementAt(i), r: rr.ElementAt(i)),
                            JToken.EqualityComparer
                        ).SelectMany(e => e)) {
                            // Pairs the two infos in the comparison so GetPairList treats them as
                            // matched; with differing names they get ChangeName instead of a drop
                            // and a create.
                            indexes.Match(dupleIndex.l, dupleIndex.r);
                        }
                    }
                    Indexes.AddRange(GetPairList(indexes, (l, r) => new IndexState(helper, this, l, r)));
                }
                // When a new index meeting the condition is created, each target-only index
                // meeting it loses DropOptional, so it now appears in WhereDrop and is dropped.
                void EnsureOptionalDrop(Func<Index, bool> condition) {
                    if(Indexes.Any(e => e.ChangeAction.Create && condition(e.Source))) {
                        foreach(var idleIndex in Indexes.Where(e => e.ChangeAction.DropOptional && condition(e.Target))) {
                            idleIndex.ChangeAction.DropOptional = false;
                        }
                    }
                }

                // Foreign keys are paired by their column name; the key name is matched only as
                // the actual name, so a different name marks ChangeName.
                void CompareForeignKeys() {
                    var fboConstraints = CompareCollection(t => t.ForeignKeys, (e, isSource) => GetInfo(e, e.FkColumnName, e.FkName, true, e.FkName, "FkTableSchema", "FkTableName", "FkName", "Ordinal", "PkName"));
                    ForeignKeys.AddRange(GetPairList(fboConstraints, (l, r) => new ForeignKeyState(helper, this, l, r)));
                }

                // Links each dependant to the columns it names, in both directions, using
                // case-insensitive names on one side at a time.
                void AddDependants<M, T>(List<M> dependantList, Func<T, IEnumerable<string>> columnNames, Func<ColumnState, MigrationInfo<M, T>.HashSet> columnDependantList) where M : MigrationInfo<M, T>, IDependsOnColumns where T : class {
                    void addColumns(bool fromSource) {
                        // Groups the dependants by each lowercased column name they reference on
                        // the chosen side.
                        var columns =
                            from dependant in dependantList
                            let dependantInfo = dependant.PickInfo(fromSource)
                            where dependantInfo != null
                            from ColumnName in columnNames(dependantInfo.Subject)
                            group dependant by ColumnName.ToLowerInvariant();
                        // Joins this table's columns on the same side with those groups, so a
                        // source index links only to columns found in the source table.
                        foreach(var dependantColumn in (
                            from column in Columns
                            let ColumnInfo = column.PickInfo(fromSource)
                            where ColumnInfo != null
                            let c = ColumnInfo.Subject
                            join dependants in columns on c.Name.ToLowerInvariant() equals dependants.Key
                            select new { column, dependants }
                        )) {
                            foreach(var reference in dependantColumn.dependants) {
                                columnDependantList(dependantColumn.column).Add(reference);
                                reference.DependsOnColumns.Add(dependantColumn.column);
                            }
                        }
                    }
                    // Running both sides covers objects that exist on only one side; the hash sets
                    // absorb links found on both.
                    addColumns(true);
                    addColumns(false);
                }
                // Columns must come first because DefaultConstraintState looks them up during its
                // construction.
                CompareColumns();
                CompareDefaultConstraints();
                CompareIndexes();
                // Run after indexes are paired, since the check reads each index's Create and
                // DropOptional flags.
                EnsureOptionalDrop(e => e.isClustered);
                EnsureOptionalDrop(e => e.isPrimary);
                CompareForeignKeys();

                // An index depends on its key columns plus any included columns; a null included
                // list counts as empty.
                AddDependants(Indexes, (Index i) => i.Columns.Select(c => c.ColumnName).Concat(i.IncludedColumns ?? new List<string>()), c => c.IndexDependants);
                AddDependants(ForeignKeys, (ForeignKey f) => new[] { f.FkColumnName }, c => c.ForeignKeyDependants);
            }

            /// <summary>
            /// Dropping a table drops every column, foreign key and index, and column drops cascade
            /// further to their own dependants.
            /// </summary>
            public override void Drop() {
                base.Drop();

                foreach(var c in Columns) {
                    c.Drop();
                }
                foreach(var f in ForeignKeys) {
                    f.Drop();
                }
                foreach(var idx in Indexes) {
                    idx.Drop();
                }
            }

            /// <summary>
            /// Lets callers treat a table missing on one side as having no children.
            /// </summary>
            internal static IEnumerable<T> GetCollection<T>(TableSchema t, Func<TableSchema, IEnumerable<T>> getCollection) where T : class =>
                    (t == null ? Enumerable.Empty<T>() : getCollection(t));
        }

        /// <summary>
        /// Paired tables in the order source-only, matched, target-only, as produced by
        /// GetPairList.
        /// </summary>
        public MigrationInfo<TableState, TableSchema>.List Tables { get; } = new MigrationInfo<TableState, TableSchema>.List();
        public ChangeScriptHelperBase(DatabaseSchema sourceSchema, DatabaseSchema targetSchema, ChangeScriptOptions options) {
            // Rewrites both schemas in place before any comparison so equivalent definitions
            // produce equal snapshots.
            void Normalize(DatabaseSchema schema) {
                foreach(var t in schema.Tables) {
                    foreach(var c in t.Columns) {
                        // Precision is cleared on time columns, so it cannot cause an alter.
                        if(c.DbType == DbType.Time) {
                            c.DateTimePrecision = null;
                        }

                        // Any column with a default gets a default constraint entry if none names
                        // it, so defaults are always compared as constraints; the added entry has
                        // a null second argument.
                        if(c.HasDefaultValue) {
                            if(!t.ColumnDefaultConstraints.Any(d => MatchName(d.ColumnName, c.Name))) {
                                t.ColumnDefaultConstraints.Add(new ColumnDefaultConstraint(c.Name, null));
                            }
                            // Strips the outer parentheses one layer at a time while
                            // Strings.IsWrapped reports a wrapping pair, so a value such as ((0))
                            // is reduced to 0.
                            var def = c.DefaultValue.Trim();
                            while(Strings.IsWrapped(def, "(", ")", out var middle)) {
                                def = middle().Trim();
                            }

                            // Removes the leading N from an N'...' literal, and lowercases a value
                            // that looks like a function call, so GETDATE() and getdate() compare
                            // equal.
                            if(Strings.IsWrapped(def, "N'", "'", out var _)) {
                                def = def.Substring(1);
                            } else if(Regex.IsMatch(def, @"^[a-zA-Z_][a-zA-Z_0-9\.]*\(.*\)$")) {
                                def = def.ToLowerInvariant();
                            }

                            c.DefaultValue = def;
                        }
                    }
                }
            }
            // Normalizing runs before the schemas are stored and compared, because pairing reads
            // the added constraints and rewritten defaults.
            Normalize(sourceSchema);
            Normalize(targetSchema);

            SourceSchema = sourceSchema;
            TargetSchema = targetSchema;
            Options = options;
            void ProcessTables(IEnumerable<TableSchema> sourceTables, IEnumerable<TableSchema> targetTables) {
                // Tables are paired only by the lowercased "[schema].[name]" signature, so a
                // case-only difference in the name shows up as ChangeName.
                var tableComparison = ObjectInfoCompare(
                    sourceTables,
                    targetTables,
                    (e, isSource) => GetInfo(
                        e,
                        $"[{e.Schema}].[{e.Name}]".ToLowerInvariant(),
                        e.Name,
                        true,
                        e.Name,
                        "Schema", "Name"
                ));
                // Each TableState pairs its own children during construction, so all tables exist
                // before cross-table links are made.
                Tables.AddRange(GetPairList(tableComparison, (l, r) => new TableState(this, l, r)));
                // Foreign keys can reference indexes in other tables, so this runs only after
                // every table has been processed, once for each side.
                SetForeignKeyDependencies(true);
                SetForeignKeyDependencies(false);
            }
            // Links each foreign key to any primary, unique or unique-constraint index on the
            // referenced table whose column list equals the key's referenced column.
            void SetForeignKeyDependencies(bool fromSource) {
                var tables =
                    from Table in Tables
                    let TableInfo = Table.PickInfo(fromSource)
                    where TableInfo != null
                    select Table;
                // Candidate indexes are grouped by lowercased schema and table, each with its
                // lowercased, sorted column list.
                var candidates =
                    from Table in tables
                    from Index in Table.Indexes
                    let IndexInfo = Index.PickInfo(fromSource)
                    where IndexInfo != null
                    let i = IndexInfo.Subject
                    where i.isPrimary || i.isUnique || i.IsUniqueConstraint
                    group new { Index, Columns = gn(i.Columns.Select(c => c.ColumnName)) } by gm(i.TableSchema, i.TableName);
                // Foreign keys are grouped by the referenced table, each with its single
                // referenced column as a one-element list.
                var references =
                    from Table in tables
                    from ForeignKey in Table.ForeignKeys
                    let ForeignKeyInfo = ForeignKey.PickInfo(fromSource)
                    where ForeignKeyInfo != null
                    let f = ForeignKeyInfo.Subject
                    group new { ForeignKey, Columns = gn(new[] { f.PkColumnName }) } by gm(f.PkTableSchema, f.PkTableName);

                // A link is made only when the column lists are equal: a primary key on Users(Id)
                // matches a key referencing "ID" as both give ["id"], while a two-column index
                // never matches a one-column list.
                foreach(var dependency in from candidate in candidates
                                          join reference in references on candidate.Key equals reference.Key
                                          from i in candidate
                                          from f in reference
                                          where i.Columns.SequenceEqual(f.Columns)
                                          group f.ForeignKey by i.Index) {
                    foreach(var foreignKey in dependency) {
                        var index = dependency.Key;
                        index.ForeignKeyDependants.Add(foreignKey);
                        foreignKey.DependsOnIndexes.Add(index);
                    }
                }
            }
            ProcessTables(SourceSchema.Tables, TargetSchema.Tables);
        }

        public DatabaseSchema SourceSchema { get; }
        public DatabaseSchema TargetSchema { get; }
        public ChangeScriptOptions Options { get; }


        /// <summary>
        /// Case-insensitive equality that also holds when both names are null.
        /// </summary>
        private static bool MatchName(string l, string r) => String.Equals(l, r, StringComparison.InvariantCultureIgnoreCase);
        /// <summary>
        /// Serializes the object to JSON and applies the listed edits: "Name=Value" sets a property
        /// to that string, and any other entry removes the property of that name, which does
        /// nothing if it is absent.
        /// </summary>
        private static JObject GetObjectMeta(object e, params string[] alterProps) {
            var obj = JObject.FromObject(e);
            foreach(var propName in alterProps) {
                // Splitting at the first '=' only lets the value itself contain '='.
                var split = propName.Split(new char[] { '=' }, 2);
                if(split != null && split.Length == 2) {
                    obj[split[0]] = split[1];
                } else {
                    obj.Remove(propName);
                }
            }
            return obj;
        }
        /// <summary>
        /// Builds an ObjectInfo whose snapshot is the object edited by the given property list.
        /// </summary>
        private static ObjectInfo<T> GetInfo<T>(T e, string sig, string nameForMatch, bool ignoreNameMatch, string actualName, params string[] metaProps) where T : class => new ObjectInfo<T>(
            e,
            sig,
            nameForMatch,
            ignoreNameMatch,
            actualName,
            GetObjectMeta(e, metaProps)
        );
        /// <summary>
        /// Signatures must match case-insensitively, and names are checked only when the left info
        /// has a name and does not ignore it, so only the source side's settings decide.
        /// </summary>
        private static bool MatchInfo<T>(ObjectInfo<T> l, ObjectInfo<T> r) where T : class =>
            MatchName(l.Signature, r.Signature) &&
            (l.NameForMatch == null || l.IgnoreNameMatch || MatchName(l.NameForMatch, r.NameForMatch))
            ;
        /// <summary>
        /// Builds infos for both sides and pairs them with MatchInfo; unpaired items stay left-only
        /// or right-only.
        /// </summary>
        private static SetComparison<ObjectInfo<T>, ObjectInfo<T>> ObjectInfoCompare<T>(IEnumerable<T> sources, IEnumerable<T> targets, Func<T, bool, ObjectInfo<T>> getInfo) where T : class =>
                SetComparison.Of<ObjectInfo<T>>(
                    sources.Select(e => getInfo(e, true)),
                    targets.Select(e => getInfo(e, false))
                ).Match(MatchInfo);
        /// <summary>
        /// Makes one state per item: source-only items with a null target, matched pairs, then
        /// target-only items with a null source.
        /// </summary>
        private static IEnumerable<M> GetPairList<M, T>(SetComparison<ObjectInfo<T>, ObjectInfo<T>> comparison, Func<ObjectInfo<T>, ObjectInfo<T>, M> getMigrationState) where M : MigrationInfo<M, T> where T : class => comparison.LeftOnly.Select(l => getMigrationState(l, null)).Concat(comparison.Matches.Select(e => getMigrationState(e.Left, e.Right))).Concat(comparison.RightOnly.Select(r => getMigrationState(null, r)));
        /// <summary>
        /// Lowercased schema and table key, so grouping and joins ignore case.
        /// </summary>
        internal static (string, string) gm(string s, string n) {
            return (s.ToLowerInvariant(), n.ToLowerInvariant());
        }

        /// <summary>
        /// Lowercases and sorts names, so column lists compare equal regardless of case or order.
        /// </summary>
        internal static string[] gn(IEnumerable<string> names) {
            return (
                                            from n in names
                                            select n.ToLowerInvariant() into n
                                            orderby n ascending
                                            select n).ToArray();
        }
    }
}
