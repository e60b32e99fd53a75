-- DBVersion: 5.0
-- Lookup tables. They stay empty here: the program fills them through its lookup data updates
-- (MainForm: BulkFileImporter into the table named by the update file, then
-- Updates_LookupDataSave) and its own settings (ZENMEDOROverseer.AzureContainerKey).
CREATE TABLE [dbo].[zlkCloudKey] (
	[CloudKey] NVARCHAR(100) NOT NULL
)
GO

CREATE TABLE [dbo].[zlkCounties] (
	[ID] INT NOT NULL PRIMARY KEY,
	[County] NVARCHAR(50) NOT NULL
)
GO

-- DistrictLookup shows id + ': ' + district, so the ID is text.
CREATE TABLE [dbo].[zlkDistricts] (
	[ID] NVARCHAR(10) NOT NULL PRIMARY KEY,
	[District] NVARCHAR(50) NOT NULL
)
GO

CREATE TABLE [dbo].[zlkFedConstClass] (
	[Code] VARCHAR(4) NOT NULL PRIMARY KEY,
	[Description] VARCHAR(35) NOT NULL
)
GO

CREATE TABLE [dbo].[zlkPayItemCodes] (
	[SpecYear] VARCHAR(30) NOT NULL,
	[PayItemCode] INT NOT NULL,
	[Description] VARCHAR(130) NOT NULL,
	[Units] VARCHAR(7) NOT NULL,
	[Obsolete] BIT NOT NULL,
	[NoteRequired] BIT NOT NULL,
	CONSTRAINT [PK_zlkPayItemCodes] PRIMARY KEY ([SpecYear], [PayItemCode])
)
GO

CREATE TABLE [dbo].[zlkProjectType] (
	[Code] TINYINT NOT NULL PRIMARY KEY,
	[Description] VARCHAR(50) NOT NULL,
	[Abbreviation] VARCHAR(4) NOT NULL
)
GO

CREATE TABLE [dbo].[zlkWorkType] (
	[ID] TINYINT NOT NULL PRIMARY KEY,
	[Description] VARCHAR(50) NOT NULL
)
GO

-- The pay items that have average unit price data (lookup update zlkaupdetails.txt; PayItemListControl,
-- PayItem_ListPayItemCodes), and those of them UpdateFilteredAUP keeps after each such update. Only the
-- pay item is named by the program's code; the update file's further columns are not.
CREATE TABLE [dbo].[zlkAUPDetails] (
	[SpecYear] VARCHAR(30) NOT NULL,
	[PayItemCode] INT NOT NULL
)
GO

CREATE TABLE [dbo].[zlkAUPState] (
	[SpecYear] VARCHAR(30) NOT NULL,
	[PayItemCode] INT NOT NULL
)
GO

-- The lookup data updates already applied (MainForm, UpdateHistoryForm).
CREATE TABLE [dbo].[Updates_LookupData] (
	[UpdateFile] NVARCHAR(255) NOT NULL PRIMARY KEY,
	[UpdateDate] DATETIME NOT NULL
)
GO
