-- DBVersion: 5.0
-- Bid analysis (BidProject): create a contract's bid project from the default estimate of each of
-- its projects, save it, its items and its bidders' bids, and the blank bid sheet export.

-- Creates the bid project checked out to the user and its items (one per item of each project's
-- default estimate, numbered from 1), and returns the items.
CREATE PROCEDURE [dbo].[BID_CreateBidProject]
	@ContractID INT,
	@GroupBy NVARCHAR(50),
	@CurrentUserId INT,
	@LetDate DATETIME
AS
BEGIN
	SET NOCOUNT ON;

	INSERT INTO [dbo].[BidProject] ([ContractID], [GroupBy], [LetDate], [Server_CheckedOut], [Server_User])
	VALUES (@ContractID, @GroupBy, @LetDate, 1, @CurrentUserId)

	INSERT INTO [dbo].[BidItems] ([ContractID], [ID], [ProjectID], [CategoryID], [PayItemCode], [SpecYear],
		[SupplementalDescription], [Quantity], [UnitPrice])
	SELECT ei.[ContractID],
		ROW_NUMBER() OVER (ORDER BY ei.[ProjectID], ei.[CategoryID], ei.[ID]),
		ei.[ProjectID], ei.[CategoryID], ei.[PayItemCode], ei.[SpecYear], ei.[SupplementalDescription], ei.[Quantity], ei.[UnitPrice]
	FROM [dbo].[EstimateItem] ei
		INNER JOIN [dbo].[Estimate] e ON e.[ContractID] = ei.[ContractID] AND e.[ProjectID] = ei.[ProjectID] AND e.[ID] = ei.[EstimateID]
	WHERE ei.[ContractID] = @ContractID AND e.[DefaultEstimate] = 1

	SELECT bi.[ID], bi.[ProjectID], bi.[CategoryID], bi.[PayItemCode], bi.[SpecYear], pic.[Description], pic.[Units],
		bi.[SupplementalDescription], bi.[Quantity], bi.[UnitPrice]
	FROM [dbo].[BidItems] bi
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = bi.[SpecYear] AND pic.[PayItemCode] = bi.[PayItemCode]
	WHERE bi.[ContractID] = @ContractID
	ORDER BY bi.[ID]
END
GO

-- Stores the bid project's grouping, letting date and who has it checked out (no user: checked in).
CREATE PROCEDURE [dbo].[BID_SaveBidProject]
	@ID INT,
	@GroupBy NVARCHAR(50),
	@UserID INT = NULL,
	@LetDate DATETIME = NULL
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @CheckedOut BIT
	SET @CheckedOut = CASE WHEN ISNULL(@UserID, 0) > 0 THEN 1 ELSE 0 END

	IF EXISTS (SELECT * FROM [dbo].[BidProject] WHERE [ContractID] = @ID)
		UPDATE [dbo].[BidProject]
		SET [GroupBy] = @GroupBy, [LetDate] = @LetDate, [Server_CheckedOut] = @CheckedOut,
			[Server_User] = CASE WHEN @CheckedOut = 1 THEN @UserID ELSE NULL END
		WHERE [ContractID] = @ID
	ELSE
		INSERT INTO [dbo].[BidProject] ([ContractID], [GroupBy], [LetDate], [Server_CheckedOut], [Server_User])
		VALUES (@ID, @GroupBy, @LetDate, @CheckedOut, CASE WHEN @CheckedOut = 1 THEN @UserID ELSE NULL END)
END
GO

CREATE PROCEDURE [dbo].[BID_InsertBidItem]
	@ContractID INT,
	@ID INT,
	@ProjectID INT,
	@CategoryID INT,
	@PayItemCode INT,
	@SpecYear VARCHAR(31),
	@SupplementalDescription VARCHAR(80) = NULL,
	@Quantity DECIMAL(11,3),
	@UnitPrice DECIMAL(11,3)
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO [dbo].[BidItems] ([ContractID], [ID], [ProjectID], [CategoryID], [PayItemCode], [SpecYear],
		[SupplementalDescription], [Quantity], [UnitPrice])
	VALUES (@ContractID, @ID, @ProjectID, @CategoryID, @PayItemCode, @SpecYear,
		@SupplementalDescription, @Quantity, @UnitPrice)
END
GO

CREATE PROCEDURE [dbo].[BID_DeleteBid]
	@ContractID INT,
	@BidderID VARCHAR(14)
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM [dbo].[Bids] WHERE [ContractID] = @ContractID AND [BidderID] = @BidderID
END
GO

-- The bid project's items with what a blank bid sheet shows, then the contract itself.
CREATE PROCEDURE [dbo].[REPORT_BlankBidSheet]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;

	SELECT bi.[ID] AS BidItemID, p.[ProjectNumber], p.[Location1] AS Location, bi.[CategoryID],
		(SELECT MIN(ec.[Description1]) FROM [dbo].[EstimateCategory] ec
			INNER JOIN [dbo].[Estimate] e ON e.[ContractID] = ec.[ContractID] AND e.[ProjectID] = ec.[ProjectID] AND e.[ID] = ec.[EstimateID]
			WHERE ec.[ContractID] = bi.[ContractID] AND ec.[ProjectID] = bi.[ProjectID] AND ec.[ID] = bi.[CategoryID] AND e.[DefaultEstimate] = 1) AS CategoryDesc,
		bi.[PayItemCode], pic.[Description], bi.[SupplementalDescription], pic.[Units], bi.[Quantity]
	FROM [dbo].[BidItems] bi
		LEFT OUTER JOIN [dbo].[Project] p ON p.[ContractID] = bi.[ContractID] AND p.[ID] = bi.[ProjectID]
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = bi.[SpecYear] AND pic.[PayItemCode] = bi.[PayItemCode]
	WHERE bi.[ContractID] = @ContractID
	ORDER BY bi.[ID]

	SELECT c.[ID] AS ContractID, c.[ContractID] AS ContractNumber, c.[Description], bp.[LetDate]
	FROM [dbo].[Contract] c
		LEFT OUTER JOIN [dbo].[BidProject] bp ON bp.[ContractID] = c.[ID]
	WHERE c.[ID] = @ContractID
END
GO
