-- DBVersion: 5.0
-- The program's users (ZENMEDORUserInfo, UserListForm, CoreDBUtils.GetUserNameForID), the
-- permissions they hold on each plugin type, and the sessions open on the database
-- (UserSessionInfo: its INSERT has no column list, so the column order below is the one it writes).
CREATE TABLE [dbo].[UserInfo] (
	[ID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[UserName] NVARCHAR(50) NOT NULL,
	[Password] NVARCHAR(50) NOT NULL,
	[isPowerUser] BIT NOT NULL DEFAULT (0),
	[FirstName] NVARCHAR(50) NULL,
	[LastName] NVARCHAR(50) NULL,
	[LastLogin] DATETIME NULL
)
GO

CREATE TABLE [dbo].[UserPluginPermissions] (
	[UserID] INT NOT NULL,
	[PluginType] INT NOT NULL,
	[Permissions] INT NOT NULL,
	CONSTRAINT [PK_UserPluginPermissions] PRIMARY KEY ([UserID], [PluginType])
)
GO

CREATE TABLE [dbo].[UserSessions] (
	[SessionID] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
	[UserID] INT NOT NULL,
	[Workstation] NVARCHAR(50) NOT NULL,
	[WindowsUserID] NVARCHAR(100) NOT NULL,
	[LastLogin] DATETIME NOT NULL
)
GO
