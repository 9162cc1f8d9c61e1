/*
 * Builds a T-SQL block that refreshes view metadata with sp_refreshview after a change script has
 * altered objects. Callers register views, check RefreshRequired and then generate the script; the
 * list stays null until the first registration. The emitted batch does not use the registered
 * names. It loads every view from sys.views, newest modification first, and refreshes each one in
 * turn.
 */
namespace TalvaRel.Data.Database.Scripting
{
    public class ViewChangeManagementScriptGenerator
    {
        ChangeManagementViews views;
        string batchSeparator;

        public ViewChangeManagementScriptGenerator(string batchSeparator)
        {
            this.batchSeparator = batchSeparator;
        }

        public bool RefreshRequired
        {
            get { return (views != null && views.Count > 0); }
        }

        /// <summary>
        /// Null or empty names are skipped. The second parameter is stored in TableName.
        /// </summary>
        public void Register(string schemaName, string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
                return;
            if (views == null)
                views = new ChangeManagementViews();
            views.Add(new ChangeManagementView(schemaName, tableName));
        }

        public string GenerateRefreshScript()
        {
            ScriptBuilder script = new ScriptBuilder(batchSeparator);
            // IDs run from 1 to N and @@rowcount sets N, so the loop steps 1, 2 and on up to N and
            // then stops. With no views N is 0 and the loop never runs. A view that fails to
            // refresh prints the error, and the loop continues with the next one.
            script.Append(@"
-- Views have been altered and will be refreshed
BEGIN
    declare @views_collection table
    ( 
        ID int identity(1,1) not null,
        Schema_Name NVARCHAR(128),
        View_Name nvarchar(128) not null,
		Modify_Date datetime not null
    );
    declare
        @maximum_view_ID int,
        @view_ID int = 0,
        @view_full_name nvarchar(258);

	set nocount on;

    insert into @views_collection         
    select sch.name, vw.name, vw.modify_date
    from sys.views as vw
    inner join sys.schemas as sch on sch.schema_id = vw.schema_id
	order by vw.modify_date desc;

    set @maximum_view_ID = @@rowcount;

	set nocount off;
	
	print 'One or more views have been altered.';
    
	while @view_ID <> @maximum_view_ID
    begin
        select top 1 @view_ID = ID, @view_full_name = concat(quotename(Schema_Name), '.', quotename(View_Name))
        from @views_collection
        where @view_ID < ID     
        order by ID ;
     
        begin try
            execute sp_refreshview @view_full_name;
            print concat('View ', @view_full_name, ' has been refreshed.');
        end try
     
        begin catch
			print concat('View ', @view_full_name, ' could not be refreshed. ', error_message());
        end catch
    end
END
            ");
            // Ends the block with the configured separator, or with a line break when none was
            // given.
            script.AppendBatchSeparator();

            return script.ToString();
        }
    }

    public class ChangeManagementView
    {
        public ChangeManagementView(string schemaName, string tableName)
        {
            SchemaName = schemaName;
            TableName = tableName;
        }

        public string SchemaName { get; set; }
        public string TableName { get; set; }
    }
    public class ChangeManagementViews : System.Collections.Generic.List<ChangeManagementView>
    {
    }
}
