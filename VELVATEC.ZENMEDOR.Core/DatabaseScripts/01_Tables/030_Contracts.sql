-- DBVersion: 5.0
-- Contracts, their projects and estimates. The columns are those the program copies into a
-- contract's local file (SQLiteExportUtils: one result set of MDC_Contract_GetContract per table,
-- columns matched by name); contracts arrive through the program's bulk import (ContractBulkImporter:
-- a contract takes a new ID, SCOPE_IDENTITY, and its rows follow with that ContractID).
CREATE TABLE [dbo].[Contract] (
	[ID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[ContractID] VARCHAR(15) NULL,
	[Description] NVARCHAR(MAX) NULL,
	[Inactive] BIT NOT NULL DEFAULT (0),
	[ContractYear] SMALLINT NOT NULL,
	[Location1] VARCHAR(60) NULL,
	[Location2] VARCHAR(60) NULL,
	[WorkType] TINYINT NOT NULL,
	[Server_CheckedOut] BIT NOT NULL DEFAULT (0),
	[Server_User] INT NULL,
	[Grp] VARCHAR(50) NULL,
	[JALLETEC] BIT NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[Project] (
	[ID] INT NOT NULL,
	[ContractID] INT NOT NULL,
	[ProjectNumber] VARCHAR(50) NOT NULL,
	[Location1] VARCHAR(60) NULL,
	[Location2] VARCHAR(60) NULL,
	[Description] VARCHAR(255) NULL,
	[FedStateNumber] VARCHAR(50) NULL,
	[FedItem] VARCHAR(50) NULL,
	[ControlSection] VARCHAR(50) NULL,
	[ProjectType] TINYINT NULL,
	[Status] VARCHAR(50) NULL,
	[Server_CheckedOut] BIT NOT NULL DEFAULT (0),
	[Server_User] INT NULL,
	CONSTRAINT [PK_Project] PRIMARY KEY ([ContractID], [ID])
)
GO

CREATE TABLE [dbo].[Estimate] (
	[ContractID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[ID] INT NOT NULL,
	[DateCreated] DATETIME NOT NULL,
	[DateLastEdit] DATETIME NOT NULL,
	[ProjectEngineer] VARCHAR(100) NULL,
	[SortCol1] TINYINT NOT NULL,
	[SortCol2] TINYINT NOT NULL,
	[SortCol3] TINYINT NOT NULL,
	[DefaultEstimate] BIT NOT NULL,
	[Server_CheckedOut] BIT NOT NULL DEFAULT (0),
	[Server_User] INT NULL,
	[Description] VARCHAR(255) NULL,
	CONSTRAINT [PK_Estimate] PRIMARY KEY ([ContractID], [ProjectID], [ID])
)
GO

CREATE TABLE [dbo].[EstimateCategory] (
	[ContractID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[EstimateID] INT NOT NULL,
	[ID] INT NOT NULL,
	[Description1] VARCHAR(60) NULL,
	[Description2] VARCHAR(60) NULL,
	[Section] VARCHAR(4) NULL,
	CONSTRAINT [PK_EstimateCategory] PRIMARY KEY ([ContractID], [ProjectID], [EstimateID], [ID])
)
GO

CREATE TABLE [dbo].[EstimateItem] (
	[ContractID] INT NOT NULL,
	[ProjectID] INT NOT NULL,
	[EstimateID] INT NOT NULL,
	[ID] INT NOT NULL,
	[PayItemCode] INT NOT NULL,
	[SpecYear] VARCHAR(31) NOT NULL,
	[SupplementalDescription] VARCHAR(80) NULL,
	[Quantity] DECIMAL(11,3) NOT NULL,
	[UnitPrice] DECIMAL(11,3) NOT NULL,
	[CategoryID] INT NOT NULL,
	[BreakdownID] VARCHAR(50) NULL,
	[Note] VARCHAR(255) NULL,
	CONSTRAINT [PK_EstimateItem] PRIMARY KEY ([ContractID], [ProjectID], [EstimateID], [ID])
)
GO

-- The users' own pay item codes (UserPayItemForm).
CREATE TABLE [dbo].[UserPayItemCodes] (
	[ID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[CodeGroup] VARCHAR(25) NOT NULL,
	[PayItemCode] INT NOT NULL,
	[Description] VARCHAR(130) NULL,
	[Units] VARCHAR(7) NOT NULL,
	[AUP] DECIMAL(10,2) NOT NULL,
	[Obsolete] BIT NOT NULL
)
GO

-- A user's own average unit price for a pay item (UserAUPForm).
CREATE TABLE [dbo].[UserAUP] (
	[ID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[SpecYear] VARCHAR(31) NOT NULL,
	[PayItemCode] INT NOT NULL,
	[SupplementalDescription] VARCHAR(80) NULL,
	[Price] DECIMAL(11,3) NOT NULL,
	[Quantity] DECIMAL(11,3) NOT NULL,
	[Description] NVARCHAR(255) NULL,
	[UserID] INT NOT NULL,
	[DateEntered] DATETIME NOT NULL
)
GO
