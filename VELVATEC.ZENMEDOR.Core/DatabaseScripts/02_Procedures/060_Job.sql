-- DBVersion: 5.0
-- Local jobs (Job, JobPosting, JobPayEstimate, JobContractMod). A job's items are numbered per
-- contract; postings, pay estimates and contract modifications too, a new one (ID 0) taking the
-- next number. Saving one of them replaces its stored items, which the caller then inserts again.

-- A job from the bids of a bidder: the job checked out to the user, an item per bid item (outside
-- the excluded projects, a comma list) at that bidder's price; returns the items.
CREATE PROCEDURE [dbo].[JOB_CreateJob]
	@ID INT,
	@BidderID VARCHAR(14),
	@CurrentUserId INT,
	@ExcludedProjectIDs VARCHAR(100) = NULL
AS
BEGIN
	SET NOCOUNT ON;

	INSERT INTO [dbo].[Job] ([ContractID], [Server_CheckedOut], [Server_User], [VendorID], [ExcludedProjectIDs], [PayrollCertRequired])
	VALUES (@ID, 1, @CurrentUserId, @BidderID, @ExcludedProjectIDs, 0)

	INSERT INTO [dbo].[JobItems] ([ContractID], [ItemID], [ProjectID], [PayItemCode], [SpecYear], [SupplementalDescription],
		[Quantity], [Price], [QtyPlaced], [QtyPaid], [QtyWithheld])
	SELECT bi.[ContractID], bi.[ID], bi.[ProjectID], bi.[PayItemCode], bi.[SpecYear], bi.[SupplementalDescription],
		bi.[Quantity], b.[Bid], 0, 0, 0
	FROM [dbo].[BidItems] bi
		INNER JOIN [dbo].[Bids] b ON b.[ContractID] = bi.[ContractID] AND b.[BidItemID] = bi.[ID] AND b.[BidderID] = @BidderID
	WHERE bi.[ContractID] = @ID
		AND ',' + ISNULL(@ExcludedProjectIDs, '') + ',' NOT LIKE '%,' + CAST(bi.[ProjectID] AS VARCHAR(10)) + ',%'

	SELECT ji.[ItemID] AS ID, ji.[ProjectID], ji.[PayItemCode], ji.[SpecYear], pic.[Description], pic.[Units],
		ji.[SupplementalDescription], ji.[Quantity], ji.[Price], ji.[QtyPlaced], ji.[QtyPaid], ji.[QtyWithheld]
	FROM [dbo].[JobItems] ji
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = ji.[SpecYear] AND pic.[PayItemCode] = ji.[PayItemCode]
	WHERE ji.[ContractID] = @ID
	ORDER BY ji.[ItemID]
END
GO

-- A job from the contract's estimate: as JOB_CreateJob, its items from each project's default
-- estimate (numbered from 1) at the estimate's unit price.
CREATE PROCEDURE [dbo].[JOB_CreateJobFromEstimate]
	@ID INT,
	@AwardedVendorID VARCHAR(14),
	@CurrentUserId INT,
	@ExcludedProjectIDs VARCHAR(100) = NULL
AS
BEGIN
	SET NOCOUNT ON;

	INSERT INTO [dbo].[Job] ([ContractID], [Server_CheckedOut], [Server_User], [VendorID], [ExcludedProjectIDs], [PayrollCertRequired])
	VALUES (@ID, 1, @CurrentUserId, @AwardedVendorID, @ExcludedProjectIDs, 0)

	INSERT INTO [dbo].[JobItems] ([ContractID], [ItemID], [ProjectID], [PayItemCode], [SpecYear], [SupplementalDescription],
		[Quantity], [Price], [QtyPlaced], [QtyPaid], [QtyWithheld])
	SELECT ei.[ContractID],
		ROW_NUMBER() OVER (ORDER BY ei.[ProjectID], ei.[CategoryID], ei.[ID]),
		ei.[ProjectID], ei.[PayItemCode], ei.[SpecYear], ei.[SupplementalDescription], ei.[Quantity], ei.[UnitPrice], 0, 0, 0
	FROM [dbo].[EstimateItem] ei
		INNER JOIN [dbo].[Estimate] e ON e.[ContractID] = ei.[ContractID] AND e.[ProjectID] = ei.[ProjectID] AND e.[ID] = ei.[EstimateID]
	WHERE ei.[ContractID] = @ID AND e.[DefaultEstimate] = 1
		AND ',' + ISNULL(@ExcludedProjectIDs, '') + ',' NOT LIKE '%,' + CAST(ei.[ProjectID] AS VARCHAR(10)) + ',%'

	SELECT ji.[ItemID] AS ID, ji.[ProjectID], ji.[PayItemCode], ji.[SpecYear], pic.[Description], pic.[Units],
		ji.[SupplementalDescription], ji.[Quantity], ji.[Price], ji.[QtyPlaced], ji.[QtyPaid], ji.[QtyWithheld]
	FROM [dbo].[JobItems] ji
		LEFT OUTER JOIN [dbo].[zlkPayItemCodes] pic ON pic.[SpecYear] = ji.[SpecYear] AND pic.[PayItemCode] = ji.[PayItemCode]
	WHERE ji.[ContractID] = @ID
	ORDER BY ji.[ItemID]
END
GO

-- Stores the job (Job.Save): its vendor, excluded projects, payroll certificate flag and who has
-- it checked out (no user: checked in).
CREATE PROCEDURE [dbo].[JOB_InsertJob]
	@ContractID INT,
	@VendorID VARCHAR(14),
	@ExcludedProjectIDs VARCHAR(100) = NULL,
	@UserID INT = NULL,
	@PayrollCertRequired BIT = 0
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @CheckedOut BIT
	SET @CheckedOut = CASE WHEN ISNULL(@UserID, 0) > 0 THEN 1 ELSE 0 END

	IF EXISTS (SELECT * FROM [dbo].[Job] WHERE [ContractID] = @ContractID)
		UPDATE [dbo].[Job]
		SET [VendorID] = @VendorID, [ExcludedProjectIDs] = @ExcludedProjectIDs, [PayrollCertRequired] = @PayrollCertRequired,
			[Server_CheckedOut] = @CheckedOut, [Server_User] = CASE WHEN @CheckedOut = 1 THEN @UserID ELSE NULL END
		WHERE [ContractID] = @ContractID
	ELSE
		INSERT INTO [dbo].[Job] ([ContractID], [Server_CheckedOut], [Server_User], [VendorID], [ExcludedProjectIDs], [PayrollCertRequired])
		VALUES (@ContractID, @CheckedOut, CASE WHEN @CheckedOut = 1 THEN @UserID ELSE NULL END, @VendorID, @ExcludedProjectIDs, @PayrollCertRequired)
END
GO

CREATE PROCEDURE [dbo].[JOB_InsertJobItem]
	@ContractID INT,
	@ItemID INT,
	@ProjectID INT,
	@PayItemCode INT,
	@SpecYear VARCHAR(31),
	@SupplementalDescription VARCHAR(80) = NULL,
	@Quantity DECIMAL(11,3),
	@Price DECIMAL(11,3),
	@QtyPlaced DECIMAL(10,3) = 0,
	@QtyPaid DECIMAL(10,3) = 0,
	@QtyWithheld DECIMAL(10,3) = 0
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO [dbo].[JobItems] ([ContractID], [ItemID], [ProjectID], [PayItemCode], [SpecYear], [SupplementalDescription],
		[Quantity], [Price], [QtyPlaced], [QtyPaid], [QtyWithheld])
	VALUES (@ContractID, @ItemID, @ProjectID, @PayItemCode, @SpecYear, @SupplementalDescription,
		@Quantity, @Price, @QtyPlaced, @QtyPaid, @QtyWithheld)
END
GO

CREATE PROCEDURE [dbo].[JOB_ListJobPostings]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT [ContractID], [PostingID], [ProjectID], [PostingDate], [FBNo], [Notes], [Committed]
	FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID
	ORDER BY [PostingDate], [PostingID]
END
GO

CREATE PROCEDURE [dbo].[JOB_ListJobPostingItems]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT [ContractID], [PostingID], [ProjItemID] AS ItemID, [Qty]
	FROM [dbo].[JobPostingItem] WHERE [ContractID] = @ContractID
	ORDER BY [PostingID], [ProjItemID]
END
GO

-- Returns the posting's ID.
CREATE PROCEDURE [dbo].[JOB_InsertPosting]
	@ContractID INT,
	@PostingID INT,
	@ProjectID INT,
	@PostingDate DATETIME,
	@FBNo VARCHAR(50) = NULL,
	@Notes NVARCHAR(MAX) = NULL
AS
BEGIN
	SET NOCOUNT ON;
	IF ISNULL(@PostingID, 0) > 0 AND EXISTS (SELECT * FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID AND [PostingID] = @PostingID)
	BEGIN
		UPDATE [dbo].[JobPosting]
		SET [ProjectID] = @ProjectID, [PostingDate] = @PostingDate, [FBNo] = @FBNo, [Notes] = @Notes
		WHERE [ContractID] = @ContractID AND [PostingID] = @PostingID
		DELETE FROM [dbo].[JobPostingItem] WHERE [ContractID] = @ContractID AND [PostingID] = @PostingID
	END
	ELSE
	BEGIN
		IF ISNULL(@PostingID, 0) <= 0
			SELECT @PostingID = ISNULL(MAX([PostingID]), 0) + 1 FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID
		INSERT INTO [dbo].[JobPosting] ([ContractID], [PostingID], [ProjectID], [PostingDate], [FBNo], [Notes], [Committed])
		VALUES (@ContractID, @PostingID, @ProjectID, @PostingDate, @FBNo, @Notes, 0)
	END
	SELECT @PostingID
END
GO

CREATE PROCEDURE [dbo].[JOB_InsertPostingItem]
	@ContractID INT,
	@PostingID INT,
	@ItemID INT,
	@Qty DECIMAL(10,3)
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO [dbo].[JobPostingItem] ([ContractID], [PostingID], [ProjItemID], [Qty])
	VALUES (@ContractID, @PostingID, @ItemID, @Qty)
END
GO

CREATE PROCEDURE [dbo].[JOB_DeletePosting]
	@ContractID INT,
	@PostingID INT
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM [dbo].[JobPostingItem] WHERE [ContractID] = @ContractID AND [PostingID] = @PostingID
	DELETE FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID AND [PostingID] = @PostingID
END
GO

-- Each job item's placed quantity: the sum of what its postings placed.
CREATE PROCEDURE [dbo].[JOB_UpdateJobItemsQtyPlaced]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;
	UPDATE [dbo].[JobItems]
	SET [QtyPlaced] = ISNULL((SELECT SUM(pi.[Qty]) FROM [dbo].[JobPostingItem] pi
		WHERE pi.[ContractID] = [dbo].[JobItems].[ContractID] AND pi.[ProjItemID] = [dbo].[JobItems].[ItemID]), 0)
	WHERE [ContractID] = @ContractID
END
GO

-- Returns the pay estimate's ID.
CREATE PROCEDURE [dbo].[JOB_InsertPayEstimate]
	@ContractID INT,
	@PayEstID INT,
	@EstDateFrom DATETIME,
	@EstDateTo DATETIME,
	@Finalized BIT = 0,
	@RetainedAmt DECIMAL(11,2) = 0
AS
BEGIN
	SET NOCOUNT ON;
	IF ISNULL(@PayEstID, 0) > 0 AND EXISTS (SELECT * FROM [dbo].[JobPayEstimate] WHERE [ContractID] = @ContractID AND [PayEstID] = @PayEstID)
	BEGIN
		UPDATE [dbo].[JobPayEstimate]
		SET [EstDateFrom] = @EstDateFrom, [EstDateTo] = @EstDateTo, [Finalized] = @Finalized, [RetainedAmt] = @RetainedAmt
		WHERE [ContractID] = @ContractID AND [PayEstID] = @PayEstID
		DELETE FROM [dbo].[JobPayEstimateItem] WHERE [ContractID] = @ContractID AND [EstimateID] = @PayEstID
	END
	ELSE
	BEGIN
		IF ISNULL(@PayEstID, 0) <= 0
			SELECT @PayEstID = ISNULL(MAX([PayEstID]), 0) + 1 FROM [dbo].[JobPayEstimate] WHERE [ContractID] = @ContractID
		INSERT INTO [dbo].[JobPayEstimate] ([ContractID], [PayEstID], [EstDateFrom], [EstDateTo], [Finalized], [RetainedAmt])
		VALUES (@ContractID, @PayEstID, @EstDateFrom, @EstDateTo, @Finalized, @RetainedAmt)
	END
	SELECT @PayEstID
END
GO

CREATE PROCEDURE [dbo].[JOB_InsertPayEstimateItem]
	@ContractID INT,
	@EstimateID INT,
	@ItemID INT,
	@QtyPaid DECIMAL(10,3),
	@QtyWithheld DECIMAL(10,3)
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO [dbo].[JobPayEstimateItem] ([ContractID], [EstimateID], [ItemID], [QtyPaid], [QtyWithheld])
	VALUES (@ContractID, @EstimateID, @ItemID, @QtyPaid, @QtyWithheld)
END
GO

CREATE PROCEDURE [dbo].[JOB_DeletePayEstimate]
	@ContractID INT,
	@PayEstID INT
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM [dbo].[JobPayEstimateItem] WHERE [ContractID] = @ContractID AND [EstimateID] = @PayEstID
	DELETE FROM [dbo].[JobPayEstimate] WHERE [ContractID] = @ContractID AND [PayEstID] = @PayEstID
END
GO

-- Each job item's paid and withheld quantities: the sums over its pay estimates.
CREATE PROCEDURE [dbo].[JOB_UpdateJobItemsQtyPaidWithheld]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;
	UPDATE [dbo].[JobItems]
	SET [QtyPaid] = ISNULL((SELECT SUM(ei.[QtyPaid]) FROM [dbo].[JobPayEstimateItem] ei
			WHERE ei.[ContractID] = [dbo].[JobItems].[ContractID] AND ei.[ItemID] = [dbo].[JobItems].[ItemID]), 0),
		[QtyWithheld] = ISNULL((SELECT SUM(ei.[QtyWithheld]) FROM [dbo].[JobPayEstimateItem] ei
			WHERE ei.[ContractID] = [dbo].[JobItems].[ContractID] AND ei.[ItemID] = [dbo].[JobItems].[ItemID]), 0)
	WHERE [ContractID] = @ContractID
END
GO

-- Returns the contract modification's ID.
CREATE PROCEDURE [dbo].[JOB_InsertContractMod]
	@ContractID INT,
	@ID INT,
	@ProjectID INT,
	@ContModDate DATETIME,
	@ShortDescription NVARCHAR(100) = NULL,
	@LongDescription NVARCHAR(MAX) = NULL,
	@Approved BIT = 0,
	@BalancingMod BIT = 0
AS
BEGIN
	SET NOCOUNT ON;
	IF ISNULL(@ID, 0) > 0 AND EXISTS (SELECT * FROM [dbo].[JobContractMod] WHERE [ContractID] = @ContractID AND [ID] = @ID)
	BEGIN
		UPDATE [dbo].[JobContractMod]
		SET [ProjectID] = @ProjectID, [ContModDate] = @ContModDate, [ShortDescription] = @ShortDescription,
			[LongDescription] = @LongDescription, [Approved] = @Approved, [BalancingMod] = @BalancingMod
		WHERE [ContractID] = @ContractID AND [ID] = @ID
		DELETE FROM [dbo].[JobContractModItem] WHERE [ContractID] = @ContractID AND [ContModID] = @ID
	END
	ELSE
	BEGIN
		IF ISNULL(@ID, 0) <= 0
			SELECT @ID = ISNULL(MAX([ID]), 0) + 1 FROM [dbo].[JobContractMod] WHERE [ContractID] = @ContractID
		INSERT INTO [dbo].[JobContractMod] ([ContractID], [ID], [ProjectID], [ContModDate], [ShortDescription], [LongDescription],
			[Approved], [BalancingMod])
		VALUES (@ContractID, @ID, @ProjectID, @ContModDate, @ShortDescription, @LongDescription, @Approved, @BalancingMod)
	END
	SELECT @ID
END
GO

CREATE PROCEDURE [dbo].[JOB_InsertContractModItem]
	@ContractID INT,
	@ContModID INT,
	@ItemID INT,
	@Reason NVARCHAR(255) = NULL,
	@PayItemCode INT,
	@SpecYear VARCHAR(31),
	@SupplementalDescription VARCHAR(80) = NULL,
	@Quantity DECIMAL(11,3),
	@Price DECIMAL(11,3)
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO [dbo].[JobContractModItem] ([ContractID], [ContModID], [ItemID], [Reason], [PayItemCode], [SpecYear],
		[SupplementalDescription], [Quantity], [Price])
	VALUES (@ContractID, @ContModID, @ItemID, @Reason, @PayItemCode, @SpecYear, @SupplementalDescription, @Quantity, @Price)
END
GO

CREATE PROCEDURE [dbo].[JOB_ApproveContractMod]
	@ContractID INT,
	@ContModID INT,
	@Approved BIT
AS
BEGIN
	SET NOCOUNT ON;
	UPDATE [dbo].[JobContractMod] SET [Approved] = @Approved WHERE [ContractID] = @ContractID AND [ID] = @ContModID
END
GO

CREATE PROCEDURE [dbo].[JOB_DeleteContractMod]
	@ContractID INT,
	@ID INT
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM [dbo].[JobContractModItem] WHERE [ContractID] = @ContractID AND [ContModID] = @ID
	DELETE FROM [dbo].[JobContractMod] WHERE [ContractID] = @ContractID AND [ID] = @ID
END
GO

-- DeleteJobForm: the contract's job and everything recorded on it.
CREATE PROCEDURE [dbo].[JOB_DeleteJob]
	@ContractID INT
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM [dbo].[JobContractModItem] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[JobContractMod] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[JobPayEstimateItem] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[JobPayEstimate] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[JobPostingItem] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[JobPosting] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[JobItems] WHERE [ContractID] = @ContractID
	DELETE FROM [dbo].[Job] WHERE [ContractID] = @ContractID
END
GO
