-- DBVersion: 5.0
-- Pay items: the code list (PayItemAUPLookupForm), the supplemental description cleanup, the users' own
-- pay item codes (UserPayItemForm) and the average unit price data kept after a lookup update (MainForm).

-- The current pay item codes; with @AUPOnly only those with average unit price data.
CREATE PROCEDURE [dbo].[PayItem_ListPayItemCodes]
	@AUPOnly BIT = 0
AS
BEGIN
	SET NOCOUNT ON;
	SELECT p.[SpecYear], p.[PayItemCode], p.[Description], p.[Units]
	FROM [dbo].[zlkPayItemCodes] p
	WHERE p.[Obsolete] = 0
		AND (@AUPOnly = 0 OR EXISTS (SELECT * FROM [dbo].[zlkAUPDetails] a WHERE a.[SpecYear] = p.[SpecYear] AND a.[PayItemCode] = p.[PayItemCode]))
	ORDER BY p.[SpecYear] DESC, p.[PayItemCode]
END
GO

-- The supplemental descriptions the estimates' items use, per pay item.
CREATE PROCEDURE [dbo].[SuppDesc_List]
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT [PayItemCode], [SupplementalDescription]
	FROM [dbo].[EstimateItem]
	WHERE [SupplementalDescription] IS NOT NULL AND [SupplementalDescription] <> ''
	ORDER BY [PayItemCode], [SupplementalDescription]
END
GO

CREATE PROCEDURE [dbo].[SuppDesc_Replace]
	@PayItemCode INT,
	@OldDescription VARCHAR(80),
	@NewDescription VARCHAR(80)
AS
BEGIN
	SET NOCOUNT ON;
	UPDATE [dbo].[EstimateItem] SET [SupplementalDescription] = @NewDescription
	WHERE [PayItemCode] = @PayItemCode AND [SupplementalDescription] = @OldDescription
END
GO

CREATE PROCEDURE [dbo].[UserPayItemCodes_List]
AS
BEGIN
	SET NOCOUNT ON;
	SELECT [ID], [CodeGroup], [PayItemCode], [Description], [Units], [AUP], [Obsolete]
	FROM [dbo].[UserPayItemCodes]
	ORDER BY [CodeGroup], [PayItemCode]
END
GO

-- A new code (@ID 0) or a change to one.
CREATE PROCEDURE [dbo].[UserPayItemCodes_Save]
	@ID INT,
	@CodeGroup VARCHAR(25),
	@PayItemCode INT,
	@Description VARCHAR(130) = NULL,
	@Units VARCHAR(7),
	@AUP DECIMAL(10,2) = 0,
	@Obsolete BIT = 0
AS
BEGIN
	SET NOCOUNT ON;
	IF ISNULL(@ID, 0) > 0
		UPDATE [dbo].[UserPayItemCodes]
		SET [CodeGroup] = @CodeGroup, [PayItemCode] = @PayItemCode, [Description] = @Description, [Units] = @Units,
			[AUP] = @AUP, [Obsolete] = @Obsolete
		WHERE [ID] = @ID
	ELSE
		INSERT INTO [dbo].[UserPayItemCodes] ([CodeGroup], [PayItemCode], [Description], [Units], [AUP], [Obsolete])
		VALUES (@CodeGroup, @PayItemCode, @Description, @Units, @AUP, @Obsolete)
END
GO

CREATE PROCEDURE [dbo].[UserPayItemCodes_Delete]
	@ID INT
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM [dbo].[UserPayItemCodes] WHERE [ID] = @ID
END
GO

-- After a new zlkaupdetails update (MainForm empties zlkAUPState first): the pay items it has data for.
CREATE PROCEDURE [dbo].[UpdateFilteredAUP]
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO [dbo].[zlkAUPState] ([SpecYear], [PayItemCode])
	SELECT DISTINCT [SpecYear], [PayItemCode] FROM [dbo].[zlkAUPDetails]
END
GO
