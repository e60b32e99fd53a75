-- DBVersion: 5.0
-- MainForm records each lookup data update it applied (inside the import's transaction).
CREATE PROCEDURE [dbo].[Updates_LookupDataSave]
	@UpdateFile NVARCHAR(255),
	@UpdateDate DATETIME
AS
BEGIN
	SET NOCOUNT ON;
	IF EXISTS (SELECT * FROM [dbo].[Updates_LookupData] WHERE [UpdateFile] = @UpdateFile)
		UPDATE [dbo].[Updates_LookupData] SET [UpdateDate] = @UpdateDate WHERE [UpdateFile] = @UpdateFile
	ELSE
		INSERT INTO [dbo].[Updates_LookupData] ([UpdateFile], [UpdateDate]) VALUES (@UpdateFile, @UpdateDate)
END
GO
