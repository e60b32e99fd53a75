-- DBVersion: 5.0
-- Vendors (bidders, awarded vendors). Predefined vendors have numeric IDs and arrive through the
-- lookup data updates; user-defined ones start with an underscore (Vendor.Save).
CREATE TABLE [dbo].[Vendor] (
	[ID] VARCHAR(14) NOT NULL PRIMARY KEY,
	[Name] NVARCHAR(100) NOT NULL,
	[Address] NVARCHAR(100) NULL,
	[City] NVARCHAR(50) NULL,
	[State] NVARCHAR(20) NULL,
	[Zip] NVARCHAR(15) NULL,
	[Contact] NVARCHAR(100) NULL,
	[Phone] NVARCHAR(25) NULL,
	[Extension] NVARCHAR(10) NULL,
	[Fax] NVARCHAR(25) NULL,
	[Email] NVARCHAR(100) NULL,
	[Inactive] BIT NOT NULL DEFAULT (0),
	[Address2] NVARCHAR(100) NULL,
	[Address3] NVARCHAR(100) NULL
)
GO
