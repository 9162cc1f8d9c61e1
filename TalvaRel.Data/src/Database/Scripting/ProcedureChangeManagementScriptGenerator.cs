/*
 * Builds a T-SQL block that refreshes stored procedures after a change script has altered objects.
 * Callers register procedure names and use RefreshRequired to decide whether to request the
 * script; the list is null until the first registration. GenerateRefreshScript does not read the
 * registered names. The emitted batch walks every procedure in sys.procedures, newest modification
 * first, and calls sp_refreshsqlmodule on each.
 */
namespace TalvaRel.Data.Database.Scripting
{
    public class ProcedureChangeManagementScriptGenerator
    {
        ChangeManagementProcedures procedures;
        string batchSeparator;

        public ProcedureChangeManagementScriptGenerator(string batchSeparator)
        {
            this.batchSeparator = batchSeparator;
        }

        /// <summary>
        /// True once at least one procedure with a non-empty name has been registered.
        /// </summary>
        public bool RefreshRequired
        {
            get { return (procedures != null && procedures.Count > 0); }
        }

        public void Register(string schemaName, string procedureName)
        {
            if (string.IsNullOrEmpty(procedureName))
                return;
            if (procedures == null)
                procedures = new ChangeManagementProcedures();
            procedures.Add(new ChangeManagementProcedure(schemaName, procedureName));
        }

        public string GenerateRefreshScript()
        {
            ScriptBuilder script = new ScriptBuilder(batchSeparator);

            // Rows get IDs 1 to N in modify_date order and @@rowcount gives N, so each pass of the
            // loop picks the next higher ID. With three procedures @proc_ID becomes 1, 2 and then
            // 3 and the loop ends; with none the loop never starts, because 0 equals 0. Each
            // refresh has its own try/catch, so a failure prints its error and the loop goes on.
            script.Append(@"
-- Procedures have been altered and will be refreshed
BEGIN
    declare @procs_collection table
    ( 
        ID int identity(1,1) not null,
        Schema_Name NVARCHAR(128),
        Proc_Name nvarchar(128) not null,
		Modify_Date datetime not null
    );
    declare
        @maximum_proc_ID int,
        @proc_ID int = 0,
        @proc_full_name nvarchar(258);

	set nocount on;

    insert into @procs_collection         
    select sch.name, prc.name, prc.modify_date
    from sys.procedures as prc
    inner join sys.schemas as sch on sch.schema_id = prc.schema_id
	order by prc.modify_date desc;

    set @maximum_proc_ID = @@rowcount;

	set nocount off;
	
	print 'One or more procedures have been altered.';
    
	while @proc_ID <> @maximum_proc_ID
    begin
        select top 1 @proc_ID = ID, @proc_full_name = concat(quotename(Schema_Name), '.', quotename(Proc_Name))
        from @procs_collection
        where @proc_ID < ID     
        order by ID;
     
        begin try
            execute sp_refreshsqlmodule @proc_full_name;
            print concat('Procedure ', @proc_full_name, ' has been refreshed.');
        end try
     
        begin catch
			print concat('Procedure ', @proc_full_name, ' could not be refreshed. ', error_message());
        end catch
    end
END
            ");
            // Closes the block with the separator passed to the constructor, or with a bare line
            // break when that separator is null or blank.
            script.AppendBatchSeparator();

            return script.ToString();
        }
    }

    public class ChangeManagementProcedure
    {
        public ChangeManagementProcedure(string schemaName, string procedureName)
        {
            SchemaName = schemaName;
            ProcedureName = procedureName;
        }

        public string SchemaName { get; set; }
        public string ProcedureName { get; set; }
    }
    public class ChangeManagementProcedures : System.Collections.Generic.List<ChangeManagementProcedure>
    {
    }
}
