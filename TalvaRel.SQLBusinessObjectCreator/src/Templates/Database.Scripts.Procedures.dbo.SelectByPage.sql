CREATE PROCEDURE [dbo].[SelectByPage]
	@primaryKeyColumn nvarchar(256),
	@primaryKeyType nvarchar(128),
	@selectExpression nvarchar(max),
	@tableExpression nvarchar(max),
	@filterExpression nvarchar(max) = NULL,
	@groupExpression nvarchar(max) = NULL,
	@sortExpression nvarchar(max) = NULL,
	@startRowIndex int,
	@maximumRows int
AS
BEGIN
	SET NOCOUNT ON;

	-- Numbers the keys in sort order, keeps those of the requested page and returns their rows.
	DECLARE @sql nvarchar(max) =
		N'DECLARE @pageKeys TABLE (RowNumber bigint NOT NULL, PK ' + @primaryKeyType + N' NOT NULL PRIMARY KEY); ' +
		N'INSERT @pageKeys (RowNumber, PK) SELECT RowNumber, PK FROM (SELECT ROW_NUMBER() OVER (ORDER BY ' + ISNULL(NULLIF(@sortExpression, N''), @primaryKeyColumn) + N') AS RowNumber, ' + @primaryKeyColumn + N' AS PK FROM ' + @tableExpression +
		ISNULL(N' WHERE ' + NULLIF(@filterExpression, N''), N'') +
		ISNULL(N' GROUP BY ' + NULLIF(@groupExpression, N''), N'') +
		N') AS Numbered WHERE RowNumber > @startRowIndex AND RowNumber <= @startRowIndex + @maximumRows; ' +
		N'SELECT ' + @selectExpression + N' FROM ' + @tableExpression + N' JOIN @pageKeys pageKeys ON ' + @primaryKeyColumn + N' = pageKeys.PK ORDER BY pageKeys.RowNumber;';

	EXEC sp_executesql @sql, N'@startRowIndex int, @maximumRows int', @startRowIndex = @startRowIndex, @maximumRows = @maximumRows;
END
