/*
 * Adjusts the change actions that ChangeScriptHelperBase works out for each table, applying SQL
 * Server specific rules and the drop and rename options. The constructor runs a fixed sequence of
 * passes over Tables. First, index name changes are allowed or blocked by kind. Then changed
 * columns and indexes mark their otherwise untouched dependants as Alter, altered indexes, foreign
 * keys and default constraints become drop-and-create, and finally target-only tables, columns and
 * indexes are dropped when the options ask for it.
 */
using TalvaRel.Data.Database.Schema;
using System.Linq;

namespace TalvaRel.Data.Database.Scripting.Provider
{
    public class SqlDatabaseChangeScriptHelper : ChangeScriptHelperBase
    {
        public SqlDatabaseChangeScriptHelper(DatabaseSchema sourceSchema, DatabaseSchema targetSchema, ChangeScriptOptions options)
            : base(sourceSchema, targetSchema, options)
        {
            // Whether an index keeps its new name depends on its kind in the target: primary key,
            // unique constraint or plain index, each with its own option.
            foreach (IndexState index in Tables.SelectMany(t => t.Indexes.WhereChangeName()))
            {
                if (index.Target.isPrimary)
                    index.ChangeAction.ChangeName = options.RenamePrimaryKeys;
                else if (index.Target.IsUniqueConstraint)
                    index.ChangeAction.ChangeName = options.RenameUniqueConstraints;
                else
                    index.ChangeAction.ChangeName = options.RenameIndexes;
            }

            foreach (DefaultConstraintState defaultConstraint in Tables.SelectMany(t => t.DefaultConstraints.WhereAlter()))
            {
                defaultConstraint.ChangeAction.SetDropCreate();
            }

            // Columns with no action or only a Create action are skipped. For every other column,
            // each dependant that has no action of its own is marked Alter.
            foreach (ColumnState column in Tables.SelectMany(t => t.Columns.Where(e => !e.ChangeAction.None && !e.ChangeAction.Create)))
            {
                foreach (IDependsOnColumns dependant in column.GetDependants().Where(e => e.ChangeAction.None))
                {
                    dependant.ChangeAction.Alter = true;
                }
            }

            // The same rule applies to indexes: a changed index that is not newly created marks
            // its untouched dependants as Alter.
            foreach (IndexState index in Tables.SelectMany(t => t.Indexes.Where(e => !e.ChangeAction.None && !e.ChangeAction.Create)))
            {
                foreach (IDependsOnIndexes dependant in index.GetDependants().Where(e => e.ChangeAction.None))
                {
                    dependant.ChangeAction.Alter = true;
                }
            }

            // These drop-and-create passes run after the dependency passes, so any object just
            // marked Alter there is also covered if WhereAlter yields it.
            foreach (IndexState index in Tables.SelectMany(t => t.Indexes.WhereAlter()))
            {
                index.ChangeAction.SetDropCreate();
            }

            foreach (ForeignKeyState foreignKey in Tables.SelectMany(t => t.ForeignKeys.WhereAlter()))
            {
                foreignKey.ChangeAction.SetDropCreate();
            }

            foreach (DefaultConstraintState defaultConstraint in Tables.SelectMany(t => t.DefaultConstraints.WhereAlter()))
            {
                defaultConstraint.ChangeAction.SetDropCreate();
            }

            foreach (TableState table in Tables)
            {
                // A dropped table skips the column and index passes below, because continue moves
                // straight to the next table.
                if (options.DropTablesWhenOnlyInTargetSchema && table.TargetOnly)
                {
                    table.Drop();
                    continue;
                }
                // Column and index drops apply only to the target-only members of tables that are
                // kept.
                if (options.DropTableColumnsWhenOnlyInTargetSchema)
                {
                    foreach (ColumnState column in table.Columns.Where(c => c.TargetOnly))
                    {
                        column.Drop();
                    }
                }

                if (options.DropIndexesWhenOnlyInTargetSchema)
                {
                    foreach (IndexState index in table.Indexes.Where(i => i.TargetOnly))
                    {
                        index.Drop();
                    }
                }
            }
        }
    }
}
