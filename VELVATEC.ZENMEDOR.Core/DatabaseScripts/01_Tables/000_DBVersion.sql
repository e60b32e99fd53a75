-- DBVersion: 5.0
-- dbo.DBVersion is made by the program itself (DBVersionInfo.Bootstrap, before the scripts run), and
-- the script engine records the version reached through DBVersionInfo_UpdateDBVersion, an UPDATE of
-- the table's one row. This makes sure that row exists, holding the version of an empty database.
IF OBJECT_ID('dbo.DBVersion') IS NOT NULL
	EXEC sp_executesql N'IF NOT EXISTS (SELECT * FROM [dbo].[DBVersion]) INSERT INTO [dbo].[DBVersion] ([DBVersion]) VALUES (''0.0.0.0'')'
GO
