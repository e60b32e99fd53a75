-- DBVersion: 5.0
-- Bid letting results (BidLettingDockParentForm, BidLetContract through BL_SelectContract), the
-- fields its filter builder offers (FilterField: ID is read as 16-bit, FieldType and FieldFormat as
-- bytes), the data it filters (BL_FilterData, also the pay item history of AUPHistoryForm) and the
-- filters users save (Filter, FilterListForm, FilterSaveForm: ID read as 16-bit).
-- The letting data arrives through the lookup data updates.
CREATE TABLE [dbo].[BL_Contract] (
	[ContractID] VARCHAR(20) NOT NULL PRIMARY KEY,
	[Description] NVARCHAR(255) NULL,
	[Location] NVARCHAR(255) NULL,
	[ProjectNumberAll] NVARCHAR(255) NULL,
	[LettingDate] DATETIME NOT NULL
)
GO

-- One row per bidder of a letting, the engineer's estimate ('-EST-') among them, with its rank.
CREATE TABLE [dbo].[BL_Bidders] (
	[ContractID] VARCHAR(20) NOT NULL,
	[ID] VARCHAR(14) NOT NULL,
	[Name] NVARCHAR(100) NULL,
	[Rank] INT NULL,
	[TotalBid] DECIMAL(14,2) NOT NULL,
	CONSTRAINT [PK_BL_Bidders] PRIMARY KEY ([ContractID], [ID])
)
GO

-- Each bidder's unit price on each line; Category is 'nnnn: description' (four-digit ID first).
CREATE TABLE [dbo].[BL_Bids] (
	[ContractID] VARCHAR(20) NOT NULL,
	[VendorID] VARCHAR(14) NOT NULL,
	[LineNumber] INT NOT NULL,
	[PayItemCode] INT NOT NULL,
	[SpecYear] VARCHAR(30) NULL,
	[Description] NVARCHAR(130) NULL,
	[Units] NVARCHAR(7) NULL,
	[Quantity] DECIMAL(11,3) NOT NULL,
	[Category] NVARCHAR(70) NOT NULL,
	[UnitPrice] DECIMAL(11,3) NOT NULL,
	CONSTRAINT [PK_BL_Bids] PRIMARY KEY ([ContractID], [VendorID], [LineNumber])
)
GO

CREATE TABLE [dbo].[zlkBL_FilterFields] (
	[ID] SMALLINT NOT NULL PRIMARY KEY,
	[FieldName] NVARCHAR(50) NOT NULL,
	[FieldDescription] NVARCHAR(100) NOT NULL,
	[FieldType] TINYINT NOT NULL,
	[FieldFormat] TINYINT NOT NULL,
	[LimitToList] BIT NOT NULL,
	[AllowMultValues] BIT NOT NULL,
	[Operators] NVARCHAR(100) NULL,
	[RecordSource] NVARCHAR(MAX) NULL
)
GO

-- One row per contract and bid line: what the filter fields (zlkBL_FilterFields.FieldName) name.
CREATE VIEW [dbo].[BL_FilterData]
AS
	SELECT c.[ContractID], c.[Description] AS ContractDescription, c.[Location], c.[ProjectNumberAll], c.[LettingDate],
		b.[VendorID], bb.[Name] AS VendorName, bb.[Rank], b.[LineNumber], b.[PayItemCode], b.[SpecYear], b.[Description],
		b.[Units], b.[Quantity], b.[Category], b.[UnitPrice]
	FROM [dbo].[BL_Bids] b
		INNER JOIN [dbo].[BL_Contract] c ON c.[ContractID] = b.[ContractID]
		LEFT OUTER JOIN [dbo].[BL_Bidders] bb ON bb.[ContractID] = b.[ContractID] AND bb.[ID] = b.[VendorID]
GO

CREATE TABLE [dbo].[BL_Filter] (
	[ID] SMALLINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[Name] NVARCHAR(100) NOT NULL,
	[Description] NVARCHAR(255) NULL
)
GO

-- A saved filter's criteria, in order; several values are tab separated.
CREATE TABLE [dbo].[BL_FilterCriteria] (
	[FilterID] SMALLINT NOT NULL,
	[Sequence] INT NOT NULL,
	[FieldID] SMALLINT NOT NULL,
	[Operator] NVARCHAR(20) NOT NULL,
	[FieldValues] NVARCHAR(MAX) NULL,
	[DisplayValues] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_BL_FilterCriteria] PRIMARY KEY ([FilterID], [Sequence])
)
GO
