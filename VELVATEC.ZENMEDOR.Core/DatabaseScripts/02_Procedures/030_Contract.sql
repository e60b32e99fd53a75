-- DBVersion: 5.0
-- SQLiteExportUtils.PopulateContractTables copies a contract into its local file: one result set
-- per table of SQLiteExportUtils.ContractTables, in that order, with the local tables' columns.
CREATE PROCEDURE [dbo].[MDC_Contract_GetContract]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;

	SELECT [ID], [ContractID], [Description], [Inactive], [ContractYear], [Location1], [Location2], [WorkType],
		[Server_CheckedOut], [Server_User], [Grp], [JALLETEC]
	FROM [dbo].[Contract] WHERE [ID] = @ContractID

	SELECT [ContractID], [ProjectID], [ID], [DateCreated], [DateLastEdit], [ProjectEngineer], [SortCol1], [SortCol2], [SortCol3],
		[DefaultEstimate], [Server_CheckedOut], [Server_User], [Description]
	FROM [dbo].[Estimate] WHERE [ContractID] = @ContractID

	SELECT [ContractID], [ProjectID], [EstimateID], [ID], [Description1], [Description2], [Section]
	FROM [dbo].[EstimateCategory] WHERE [ContractID] = @ContractID

	SELECT [ContractID], [ProjectID], [EstimateID], [ID], [PayItemCode], [SpecYear], [SupplementalDescription], [Quantity],
		[UnitPrice], [CategoryID], [BreakdownID], [Note]
	FROM [dbo].[EstimateItem] WHERE [ContractID] = @ContractID

	SELECT [ContractID], [Server_CheckedOut], [Server_User], [VendorID], [ExcludedProjectIDs]
	FROM [dbo].[Job] WHERE [ContractID] = @ContractID

	SELECT [ContractID], [ItemID], [ProjectID], [PayItemCode], [SpecYear], [SupplementalDescription], [Quantity], [Price],
		[QtyPlaced], [QtyPaid], [QtyWithheld]
	FROM [dbo].[JobItems] WHERE [ContractID] = @ContractID

	SELECT [ContractID], [PostingID], [ProjectID], [PostingDate], [FBNo], [Notes], [Committed]
	FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID

	SELECT [ContractID], [PostingID], [ProjItemID], [Qty]
	FROM [dbo].[JobPostingItem] WHERE [ContractID] = @ContractID

	SELECT [ID], [ContractID], [ProjectNumber], [Location1], [Location2], [Description], [FedStateNumber], [FedItem],
		[ControlSection], [ProjectType], [Status], [Server_CheckedOut], [Server_User]
	FROM [dbo].[Project] WHERE [ContractID] = @ContractID

	SELECT [ID], [CodeGroup], [PayItemCode], [Description], [Units], [AUP], [Obsolete]
	FROM [dbo].[UserPayItemCodes]

	SELECT [Code], [Description] FROM [dbo].[zlkFedConstClass]

	SELECT [SpecYear], [PayItemCode], [Description], [Units], [Obsolete], [NoteRequired] FROM [dbo].[zlkPayItemCodes]

	SELECT [Code], [Description], [Abbreviation] FROM [dbo].[zlkProjectType]

	SELECT [ID], [Description] FROM [dbo].[zlkWorkType]
END
GO

-- Contract.GetContractDataSet: the contract, its projects and estimates, its bid project (items with the
-- pay item's description and units, as the estimate items have them, bidders, bids) and its job (items, postings, pay estimates, contract
-- modifications and their items), one result set each in the order Contract names them.
CREATE PROCEDURE [dbo].[Contract_GetContract]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;

	SELECT [ID], [ContractID], [Description], [Inactive], [ContractYear], [Location1], [Location2], [WorkType],
		[Server_CheckedOut], [Server_User], [Grp], [JALLETEC]
	FROM [dbo].[Contract] WHERE [ID] = @ContractID

	SELECT [ID], [ContractID], [ProjectNumber], [Location1], [Location2], [Description], [FedStateNumber], [FedItem],
		[ControlSection], [ProjectType], [Status], [Server_CheckedOut], [Server_User]
	FROM [dbo].[Project] WHERE [ContractID] = @ContractID ORDER BY [ID]

	SELECT [ContractID], [ProjectID], [ID], [DateCreated], [DateLastEdit], [ProjectEngineer], [SortCol1], [SortCol2], [SortCol3],
		[DefaultEstimate], [Server_CheckedOut], [Server_User], [Description]
	FROM [dbo].[Estimate] WHERE [ContractID] = @ContractID ORDER BY [ProjectID], [ID]

	SELECT [ContractID], [ProjectID], [EstimateID], [ID], [Description1], [Description2], [Section]
	FROM [dbo].[EstimateCategory] WHERE [ContractID] = @ContractID ORDER BY [ProjectID], [EstimateID], [ID]

	SELECT ei.[ContractID], ei.[ProjectID], ei.[EstimateID], ei.[ID], ei.[PayItemCode], ei.[SpecYear], pic.[Description], pic.[Units],
		ei.[SupplementalDescription], ei.[Quantity], ei.[UnitPrice], ei.[CategoryID], ei.[BreakdownID], ei.[Note]
	FROM [dbo].[EstimateItem] ei
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = ei.[SpecYear] AND pic.[PayItemCode] = ei.[PayItemCode]
	WHERE ei.[ContractID] = @ContractID ORDER BY ei.[ProjectID], ei.[EstimateID], ei.[ID]

	SELECT [ContractID], [GroupBy], [LetDate], [Server_CheckedOut], [Server_User]
	FROM [dbo].[BidProject] WHERE [ContractID] = @ContractID

	SELECT bi.[ContractID], bi.[ID], bi.[ProjectID], bi.[CategoryID], bi.[PayItemCode], bi.[SpecYear], pic.[Description], pic.[Units],
		bi.[SupplementalDescription], bi.[Quantity], bi.[UnitPrice]
	FROM [dbo].[BidItems] bi
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = bi.[SpecYear] AND pic.[PayItemCode] = bi.[PayItemCode]
	WHERE bi.[ContractID] = @ContractID ORDER BY bi.[ID]

	SELECT v.[ID] AS BidderID, v.[Name], v.[Address], v.[City], v.[State], v.[Zip], v.[Contact], v.[Phone], v.[Extension], v.[Fax],
		v.[Email], v.[Inactive], v.[Address2], v.[Address3]
	FROM [dbo].[Vendor] v
	WHERE v.[ID] IN (SELECT b.[BidderID] FROM [dbo].[Bids] b WHERE b.[ContractID] = @ContractID)
	ORDER BY v.[ID]

	SELECT [ContractID], [BidItemID], [BidderID], [Bid]
	FROM [dbo].[Bids] WHERE [ContractID] = @ContractID ORDER BY [BidderID], [BidItemID]

	SELECT j.[ContractID], j.[VendorID], v.[Name] AS VendorName, j.[ExcludedProjectIDs], j.[Server_CheckedOut], j.[Server_User],
		j.[PayrollCertRequired]
	FROM [dbo].[Job] j
		LEFT OUTER JOIN [dbo].[Vendor] v ON v.[ID] = j.[VendorID]
	WHERE j.[ContractID] = @ContractID

	SELECT ji.[ContractID], ji.[ItemID] AS ID, ji.[ProjectID], ji.[PayItemCode], ji.[SpecYear], pic.[Description], pic.[Units],
		ji.[SupplementalDescription], ji.[Quantity], ji.[Price], ji.[QtyPlaced], ji.[QtyPaid], ji.[QtyWithheld]
	FROM [dbo].[JobItems] ji
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = ji.[SpecYear] AND pic.[PayItemCode] = ji.[PayItemCode]
	WHERE ji.[ContractID] = @ContractID ORDER BY ji.[ItemID]

	SELECT [ContractID], [PostingID], [ProjectID], [PostingDate], [FBNo], [Notes], [Committed]
	FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID ORDER BY [PostingDate], [PostingID]

	SELECT [ContractID], [PostingID], [ProjItemID] AS ItemID, [Qty]
	FROM [dbo].[JobPostingItem] WHERE [ContractID] = @ContractID ORDER BY [PostingID], [ProjItemID]

	SELECT [ContractID], [PayEstID], [EstDateFrom], [EstDateTo], [Finalized], [RetainedAmt]
	FROM [dbo].[JobPayEstimate] WHERE [ContractID] = @ContractID ORDER BY [EstDateTo], [PayEstID]

	SELECT [ContractID], [EstimateID], [ItemID], [QtyPaid], [QtyWithheld]
	FROM [dbo].[JobPayEstimateItem] WHERE [ContractID] = @ContractID ORDER BY [EstimateID], [ItemID]

	SELECT [ContractID], [ID], [ProjectID], [ContModDate], [ShortDescription], [LongDescription], [Approved], [BalancingMod]
	FROM [dbo].[JobContractMod] WHERE [ContractID] = @ContractID ORDER BY [ContModDate], [ID]

	SELECT mi.[ContractID], mi.[ContModID], mi.[ItemID], mi.[Reason], mi.[PayItemCode], mi.[SpecYear], pic.[Description], pic.[Units],
		mi.[SupplementalDescription], mi.[Quantity], mi.[Price]
	FROM [dbo].[JobContractModItem] mi
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = mi.[SpecYear] AND pic.[PayItemCode] = mi.[PayItemCode]
	WHERE mi.[ContractID] = @ContractID ORDER BY mi.[ContModID], mi.[ItemID]
END
GO

-- ContractBulkImporter, overwriting a contract: the contract of that number and everything under it.
CREATE PROCEDURE [dbo].[Contract_DeleteContract]
	@ContractNumber VARCHAR(15)
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @IDs TABLE ([ID] INT)
	INSERT INTO @IDs ([ID]) SELECT [ID] FROM [dbo].[Contract] WHERE [ContractID] = @ContractNumber

	DELETE FROM [dbo].[JobContractModItem] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[JobContractMod] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[JobPayEstimateItem] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[JobPayEstimate] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[JobPostingItem] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[JobPosting] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[JobItems] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[Job] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[Bids] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[BidItems] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[BidProject] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[EstimateItem] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[EstimateCategory] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[Estimate] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[Project] WHERE [ContractID] IN (SELECT [ID] FROM @IDs)
	DELETE FROM [dbo].[Contract] WHERE [ID] IN (SELECT [ID] FROM @IDs)
END
GO
