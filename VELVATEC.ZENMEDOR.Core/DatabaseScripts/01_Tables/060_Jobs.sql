-- DBVersion: 5.0
-- Local jobs (Job, JobPosting, JobPayEstimate, JobContractMod): a job per contract with its items,
-- the postings of placed quantities, the pay estimates and the contract modifications.
CREATE TABLE [dbo].[Job] (
	[ContractID] INT NOT NULL PRIMARY KEY,
	[Server_CheckedOut] BIT NOT NULL DEFAULT (0),
	[Server_User] INT NULL,
	[VendorID] VARCHAR(14) NULL,
	[ExcludedProjectIDs] VARCHAR(100) NULL,
	[PayrollCertRequired] BIT NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[JobItems] (
	[ContractID] INT NOT NULL,
	[ItemID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[PayItemCode] INT NOT NULL,
	[SpecYear] VARCHAR(31) NOT NULL,
	[SupplementalDescription] VARCHAR(80) NULL,
	[Quantity] DECIMAL(11,3) NOT NULL,
	[Price] DECIMAL(11,3) NOT NULL,
	[QtyPlaced] DECIMAL(10,3) NOT NULL DEFAULT (0),
	[QtyPaid] DECIMAL(10,3) NOT NULL DEFAULT (0),
	[QtyWithheld] DECIMAL(10,3) NOT NULL DEFAULT (0),
	CONSTRAINT [PK_JobItems] PRIMARY KEY ([ContractID], [ItemID])
)
GO

CREATE TABLE [dbo].[JobPosting] (
	[ContractID] INT NOT NULL,
	[PostingID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[PostingDate] DATETIME NOT NULL,
	[FBNo] VARCHAR(50) NULL,
	[Notes] NVARCHAR(MAX) NULL,
	[Committed] BIT NOT NULL DEFAULT (0),
	CONSTRAINT [PK_JobPosting] PRIMARY KEY ([ContractID], [PostingID])
)
GO

CREATE TABLE [dbo].[JobPostingItem] (
	[ContractID] INT NOT NULL,
	[PostingID] INT NOT NULL,
	[ProjItemID] INT NOT NULL,
	[Qty] DECIMAL(10,3) NOT NULL,
	CONSTRAINT [PK_JobPostingItem] PRIMARY KEY ([ContractID], [PostingID], [ProjItemID])
)
GO

CREATE TABLE [dbo].[JobPayEstimate] (
	[ContractID] INT NOT NULL,
	[PayEstID] INT NOT NULL,
	[EstDateFrom] DATETIME NOT NULL,
	[EstDateTo] DATETIME NOT NULL,
	[Finalized] BIT NOT NULL DEFAULT (0),
	[RetainedAmt] DECIMAL(11,2) NOT NULL DEFAULT (0),
	CONSTRAINT [PK_JobPayEstimate] PRIMARY KEY ([ContractID], [PayEstID])
)
GO

CREATE TABLE [dbo].[JobPayEstimateItem] (
	[ContractID] INT NOT NULL,
	[EstimateID] INT NOT NULL,
	[ItemID] INT NOT NULL,
	[QtyPaid] DECIMAL(10,3) NOT NULL,
	[QtyWithheld] DECIMAL(10,3) NOT NULL,
	CONSTRAINT [PK_JobPayEstimateItem] PRIMARY KEY ([ContractID], [EstimateID], [ItemID])
)
GO

CREATE TABLE [dbo].[JobContractMod] (
	[ContractID] INT NOT NULL,
	[ID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[ContModDate] DATETIME NOT NULL,
	[ShortDescription] NVARCHAR(100) NULL,
	[LongDescription] NVARCHAR(MAX) NULL,
	[Approved] BIT NOT NULL DEFAULT (0),
	[BalancingMod] BIT NOT NULL DEFAULT (0),
	CONSTRAINT [PK_JobContractMod] PRIMARY KEY ([ContractID], [ID])
)
GO

CREATE TABLE [dbo].[JobContractModItem] (
	[ContractID] INT NOT NULL,
	[ContModID] INT NOT NULL,
	[ItemID] INT NOT NULL,
	[Reason] NVARCHAR(255) NULL,
	[PayItemCode] INT NOT NULL,
	[SpecYear] VARCHAR(31) NOT NULL,
	[SupplementalDescription] VARCHAR(80) NULL,
	[Quantity] DECIMAL(11,3) NOT NULL,
	[Price] DECIMAL(11,3) NOT NULL,
	CONSTRAINT [PK_JobContractModItem] PRIMARY KEY ([ContractID], [ContModID], [ItemID])
)
GO
