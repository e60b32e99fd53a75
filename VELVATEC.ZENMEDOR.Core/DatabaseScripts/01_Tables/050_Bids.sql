-- DBVersion: 5.0
-- Bid analysis: a bid project per contract (BidProject.CreateBidProject / Save), its items
-- (BidItem: CategoryID is read as a 16-bit value) and each bidder's unit prices.
CREATE TABLE [dbo].[BidProject] (
	[ContractID] INT NOT NULL PRIMARY KEY,
	[GroupBy] NVARCHAR(50) NOT NULL,
	[LetDate] DATETIME NULL,
	[Server_CheckedOut] BIT NOT NULL DEFAULT (0),
	[Server_User] INT NULL
)
GO

CREATE TABLE [dbo].[BidItems] (
	[ContractID] INT NOT NULL,
	[ID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[CategoryID] SMALLINT NOT NULL,
	[PayItemCode] INT NOT NULL,
	[SpecYear] VARCHAR(31) NOT NULL,
	[SupplementalDescription] VARCHAR(80) NULL,
	[Quantity] DECIMAL(11,3) NOT NULL,
	[UnitPrice] DECIMAL(11,3) NOT NULL,
	CONSTRAINT [PK_BidItems] PRIMARY KEY ([ContractID], [ID])
)
GO

CREATE TABLE [dbo].[Bids] (
	[ContractID] INT NOT NULL,
	[BidItemID] INT NOT NULL,
	[BidderID] VARCHAR(14) NOT NULL,
	[Bid] DECIMAL(11,3) NOT NULL,
	CONSTRAINT [PK_Bids] PRIMARY KEY ([ContractID], [BidItemID], [BidderID])
)
GO
