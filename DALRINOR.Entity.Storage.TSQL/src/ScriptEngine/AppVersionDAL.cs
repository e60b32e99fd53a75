/*
 * Supplies the SQL Server creation scripts for session and assembly-version tracking as pairs of
 * string properties, one giving an object's name and the other its CREATE text; the class runs
 * none of them itself. A client's Session_Upsert call carries XML whose rows land in Sessions and
 * SessionAssemblyInfo. AssemblyVersionsView packs each version into a BIGINT with VersionAsBigint,
 * and LatestAssemblyVersionView takes the per-assembly maximum and unpacks it with
 * BigintVersionToString. The procedure then compares the caller's versions with those maxima. Each
 * script must therefore run after the ones it references.
 */
using System;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
    /// <summary>
    /// Holds the creation scripts for session and version tracking, each as a Name/SQL pair. The
    /// numeric prefix in each property name gives the order the objects depend on one another.
    /// </summary>
    public class AppVersionDAL : DALBase, IDbAppVersionDAL
    {
        /// <summary>
        /// The class declares no fields; the provider goes straight to the DALBase constructor.
        /// </summary>
        public AppVersionDAL( IDBConnectionProvider connectionProvider ) : base( connectionProvider ) { }

        #region DBAppVersion
        /// <summary>
        /// Each Name property returns the bracketed, schema-qualified name of the object its
        /// matching SQL property creates, so the two must change together.
        /// </summary>
        public string DBAppVersion_000VersionFunctionName
        {
            get { return "[dbo].[DBAppVersionEngineVersion]"; }
        }

        /// <summary>
        /// Contains {0} to {3} composite-format placeholders, so this text must be formatted with
        /// the four engine version parts before it is run.
        /// </summary>
        public string DBAppVersion_000VersionFunctionSQL
        {
            get { return @"CREATE FUNCTION [dbo].[DBAppVersionEngineVersion] () 
            RETURNS @DBAppVersionEngineVersionInfo table (major int, minor int, build int, revision int) 
            AS 
            BEGIN 
               INSERT INTO @DBAppVersionEngineVersionInfo (major, minor, build, revision) VALUES({0}, {1}, {2}, {3})

               RETURN
            END"; }
        }

        /// <summary>
        /// Must be created before SessionAssemblyInfo, whose foreign key references it.
        /// </summary>
        public string DBAppVersion_00SessionsTableName
        {
            get { return "[dbo].[Sessions]"; }
        }

        public string DBAppVersion_00SessionsTableSQL
        {
            // ID is the session GUID read from the Session_Upsert XML, and LastLogin is set from
            // GETDATE() on each upsert; the six-month purge reads that column.
            get { return @"CREATE TABLE [dbo].[Sessions] (
	[ID] [uniqueidentifier] NOT NULL,
	[UserID] [int] NOT NULL,
	[Workstation] [nvarchar](25) NOT NULL,
	[WindowsUserID] [nvarchar](25) NOT NULL,
	[LastLogin] [datetime] NOT NULL,

    CONSTRAINT [PK_Sessions] PRIMARY KEY CLUSTERED ([ID] ASC) 
) "; }
        }

        public string DBAppVersion_01SessionAssemblyInfoTableName
        {
            get { return "[dbo].[SessionAssemblyInfo]"; }
        }

        /// <summary>
        /// The foreign key cascades on delete, so removing a Sessions row also removes that
        /// session's assembly rows.
        /// </summary>
        public string DBAppVersion_01SessionAssemblyInfoTableSQL
        {
            // The key is (SessionID, Assembly) under a case-insensitive collation, so one session
            // holds at most one row per assembly name, and names that differ only in letter case
            // count as the same assembly.
            get { return @"CREATE TABLE [dbo].[SessionAssemblyInfo] (
	[SessionID] [uniqueidentifier] NOT NULL,
	[Assembly] [nvarchar](150) COLLATE SQL_Latin1_General_CP1_CI_AS NOT NULL,
	[AssemblyMajor] [int] NOT NULL,
	[AssemblyMinor] [int] NOT NULL,
	[AssemblyBuild] [int] NOT NULL,
	[AssemblyRevision] [int] NOT NULL,
	[FileMajor] [int] NOT NULL,
	[FileMinor] [int] NOT NULL,
	[FileBuild] [int] NOT NULL,
	[FileRevision] [int] NOT NULL,
 CONSTRAINT [PK_SessionAssemblyInfo] PRIMARY KEY CLUSTERED ([SessionID] ASC, [Assembly] ASC)
)

ALTER TABLE [dbo].[SessionAssemblyInfo]  WITH CHECK ADD  CONSTRAINT [FK_SessionAssemblyInfo_Sessions] FOREIGN KEY([SessionID])
	REFERENCES [dbo].[Sessions] ([ID])
	ON UPDATE CASCADE
	ON DELETE CASCADE

ALTER TABLE [dbo].[SessionAssemblyInfo] CHECK CONSTRAINT [FK_SessionAssemblyInfo_Sessions]"; }
        }

        /// <summary>
        /// Must exist before LatestAssemblyVersionView, which calls it.
        /// </summary>
        public string DBAppVersion_02BigintVersionToStringFunctionName
        {
            get { return "[dbo].[BigintVersionToString]"; }
        }

        /// <summary>
        /// Reverses VersionAsBigint by slicing the digit string from its right end. Slicing from
        /// the right is needed because the cast to BIGINT drops the leading zero of a one-digit
        /// major.
        /// </summary>
        public string DBAppVersion_02BigintVersionToStringFunctionSQL
        {
            get { return "CREATE FUNCTION [dbo].[BigintVersionToString]\r\n(\r\n\t@version BIGINT\r\n)\r\nRETURNS VARCHAR(30)\r\nAS\r\nBEGIN\r\n\tDECLARE @output VARCHAR(30)\r\n\t\r\n\tDECLARE @versionString VARCHAR(20)\r\n\tSET @versionString = CAST(@version AS VARCHAR(20))\r\n\r\n\tDECLARE @major INT\r\n\tDECLARE @minor INT\r\n\tDECLARE @build INT\r\n\tDECLARE @revision INT\r\n\r\n\t-- strip it down, and cast back to INT to strip zeros. \r\n\tSET @major = CAST(SUBSTRING(@versionString, LEN(@versionString)-15,2) AS INT)\r\n\tSET @minor = CAST(SUBSTRING(@versionString, LEN(@versionString)-13,2) AS INT)\r\n\tSET @build = CAST(SUBSTRING(@versionString, LEN(@versionSTring)-11, 6) AS INT)\r\n\tSET @revision = CAST(SUBSTRING(@versionString, LEN(@versionString)-5, 6) AS INT)\r\n\r\n\t-- then re-cast them to VARCHAR to concat them togeth as a version string...sigh.\r\n\tSET @output = CAST(@major AS VARCHAR) + '.' + CAST(@minor AS VARCHAR) + '.' +CAST(@build AS VARCHAR) +'.'+ CAST(@revision AS VARCHAR)\r\n\r\n\tRETURN @output;\r\nEND"; }
        }

        /// <summary>
        /// Called by AssemblyVersionsView and by the result query in Session_Upsert.
        /// </summary>
        public string DBAppVersion_03VersionAsStringFunctionName
        {
            get { return "[dbo].[VersionAsString]"; }
        }

        public string DBAppVersion_03VersionAsStringFunctionSQL
        {
            // Concatenating with + yields NULL if any part is NULL. Session_Upsert relies on this
            // to print 'Missing' for assemblies the caller did not send.
            get { return "CREATE FUNCTION [dbo].[VersionAsString]\r\n(\r\n\t@major INT,\r\n\t@minor INT,\r\n\t@build INT,\r\n\t@revision INT\r\n)\r\nRETURNS VARCHAR(30)\r\nAS\r\nBEGIN\t\r\n\tDECLARE @output VARCHAR(30);\r\n\r\n\tSELECT @output = \r\n\t\tCAST(@major AS VARCHAR) + '.' + \r\n\t\tCAST(@minor AS VARCHAR) + '.' + \r\n\t\tCAST(@build AS VARCHAR) + '.' + \r\n\t\tCAST(@revision AS VARCHAR) \r\n\t\r\n\tRETURN @output;\r\nEND"; }
        }

        /// <summary>
        /// Called by AssemblyVersionsView and in the WHERE clause of Session_Upsert, so it must
        /// exist before both.
        /// </summary>
        public string DBAppVersion_04VersionAsBigintFunctionName
        {
            get { return "[dbo].[VersionAsBigint]"; }
        }

        public string DBAppVersion_04VersionAsBigintFunctionSQL
        {
            get { return "CREATE FUNCTION [dbo].[VersionAsBigint]\r\n(\r\n    @major INT,\r\n    @mine INT,\r\n\t@build INT,\r\n\t@revision INT\r\n)\r\nRETURNS BIGINT\r\nAS\r\nBEGIN\t\r\n\tDECLARE @output BIGINT;\r\n\t\r\n\tDECLARE @majorString VARCHAR(2);\r\n\tDECLARE @minorString VARCHAR(2);\r\n\tDECLARE @buildString VARCHAR(6);\r\n\tDECLARE @revisionString VARCHAR(6);\r\n\t\r\n\tSET @majorString = CAST(@major AS VARCHAR);\r\n\tSET @minorString = CAST(@mine AS VARCHAR);\r\n\tSET @buildString = CAST(@build AS VARCHAR);\r\n\tSET @revisionString = CAST(@revision AS VARCHAR);\r\n\t\r\n\tSELECT @output = CAST(\r\n\t\t\tREPLICATE('0', 2-LEN(@majorString)) + @majorString + \r\n\t\t\tREPLICATE('0', 2-LEN(@minorString)) + @minorString + \r\n\t\t\tREPLICATE('0', 6-LEN(@buildString)) + @buildString + \r\n\t\t\tREPLICATE('0', 6-LEN(@revisionString)) + @revisionString\r\n\t\tAS BIGINT);\r\n\t\r\n\tRETURN @output;\r\nEND"; }
        }

        public string DBAppVersion_05AssemblyVersionsViewName
        {
            get { return "[dbo].[AssemblyVersionsView]"; }
        }

        public string DBAppVersion_05AssemblyVersionsViewSQL
        {
            // Exposes every stored row with both versions in packed form for comparison and in
            // string form for display; LatestAssemblyVersionView takes MAX over the packed
            // columns.
            get { return "CREATE VIEW [dbo].[AssemblyVersionsView]\r\nAS\r\n\tSELECT [SessionID], [Assembly], \r\n\t\t[dbo].[VersionAsBigint]([AssemblyMajor], [AssemblyMinor], [AssemblyBuild], [AssemblyRevision]) AS 'AsmVer',\r\n\t\t[dbo].[VersionAsString]([AssemblyMajor], [AssemblyMinor], [AssemblyBuild], [AssemblyRevision]) AS 'AsmVerString',\r\n\t\t[dbo].[VersionAsBigint]([FileMajor], [FileMinor], [FileBuild], [FileRevision]) AS 'FileVer',\r\n\t\t[dbo].[VersionAsstring]([FileMajor], [FileMinor], [FileBuild], [FileRevision]) AS 'FileVerString'\r\n\t\tFROM [dbo].[SessionAssemblyInfo]\r\n\r\nGO"; }
        }

        public string DBAppVersion_06LatestAssemblyVersionViewName
        {
            get { return "[dbo].[LatestAssemblyVersionView]"; }
        }

        /// <summary>
        /// Takes the highest packed assembly and file versions seen across all sessions for each
        /// assembly. These are the expected versions Session_Upsert compares against.
        /// </summary>
        public string DBAppVersion_06LatestAssemblyVersionViewSQL
        {
            // MAX of the packed value gives the newest version because of the fixed digit widths.
            // The string columns are rebuilt from that maximum rather than taken from any one row.
            // Rows of every stored session count, including the one Session_Upsert has just
            // inserted.
            get { return "CREATE VIEW [dbo].[LatestAssemblyVersionView]\r\nAS\r\n   SELECT [Assembly], MAX([AsmVer]) AS 'AsmVer', [dbo].[BigintVersionToString](MAX([AsmVer])) as 'Assembly Version', \r\n\t\tMAX([FileVer]) AS 'FileVer', [dbo].[BigintVersionToString](MAX([FileVer])) AS 'File Version'\r\n\tFROM [AssemblyVersionsView]\r\n\tGROUP BY [Assembly]"; }
        }

        public string DBAppVersion_07SessionUpsertProcName
        {
            // With @readonly set to 1, the caller's rows are still inserted so they take part in
            // the comparison, then deleted, and the cascade removes their assembly rows. The purge
            // of old sessions stays in effect either way.
            get { return "[dbo].[Session_Upsert]"; }
        }

        /// <summary>
        /// Reads the session header and its per-assembly versions from the XML. Assembly and file
        /// versions are paired by AssemblyName, so an assembly that lacks either element is
        /// dropped. The procedure then purges old sessions, replaces this session's rows and
        /// returns the outdated or missing assemblies.
        /// </summary>
        public string DBAppVersion_07SessionUpsertProcSQL
        {
            // Both OPENXML reads finish and the handle is released before any table changes. The
            // header uses element-centric mapping (flag 2) and the version lists use
            // attribute-centric mapping (flag 1). DATEDIFF in months counts month boundaries
            // crossed, not elapsed time. Deleting this session's previous row lets the cascade
            // clear its assembly rows, so the fresh inserts meet no key conflict. In the result, a
            // missing assembly has NULL versions whose < tests are unknown, so only the IS NULL
            // test keeps its row, shown as 'Missing'.
            get { return "CREATE PROCEDURE [dbo].[Session_Upsert]\r\n\t@versionInfoXml XML,\r\n    @readonly BIT\r\nAS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\r\n   DECLARE @xmlHandle INT;\r\n   DECLARE @ret INT;\r\n\tEXEC @ret = sp_xml_preparedocument @xmlHandle OUTPUT, @versionInfoXml\r\n\tIF (@ret <> 0) BEGIN\r\n\t\tDECLARE @msg VARCHAR(100);\r\n\t\tSET @msg = 'sp_xml_preparedocument failed with code ' + @ret ;\r\n\t\tRAISERROR (@msg, 16, @ret)\r\n\tEND\r\n\t   \r\n\t-- get the Sessions table data:\r\n\tDECLARE @sessionID UNIQUEIDENTIFIER\r\n\tDECLARE @userID INT\r\n\tDECLARE @windowsUserID VARCHAR(25)\r\n\tDECLARE @workstationID VARCHAR(25)\r\n\tSELECT @sessionID = SessionID, @userID = UserID, @windowsUserID = WindowsUserID, @workstationID = WorkstationName\r\n\t   FROM OPENXML(@xmlHandle, '/SessionInformation', 2)\r\n\t   WITH (SessionID UNIQUEIDENTIFIER, UserID INT, WindowsUserID VARCHAR(25), WorkstationName VARCHAR(25))\r\n\t\r\n\t\r\n\t-- get the SessionVersionInfo table data:\r\n\tDECLARE @versionData TABLE (AssemblyName VARCHAR(150), AssemblyMajor INT, AssemblyMinor INT, AssemblyBuild INT, AssemblyRevision INT, FileMajor INT, FileMinor INT, FileBuild INT, FileRevision INT)\r\n\tINSERT INTO @versionData (AssemblyName, AssemblyMajor, AssemblyMinor, AssemblyBuild, AssemblyRevision, FileMajor, FileMinor, FileBuild, FileRevision)\r\n\t\tSELECT fv.AssemblyName, av.Major, av.Minor, av.Build, av.Revision, fv.Major, fv.Minor, fv.Build, fv.Revision\r\n\t\t\tFROM OPENXML(@xmlHandle, '/SessionInformation/AssemblyVersionInfoList/AssemblyVersionInfo/FileVersion', 1) \r\n\t\t\t\t WITH (AssemblyName VARCHAR(150), Major INT, Minor INT, Build INT, Revision INT) AS fv\r\n\t\t\t\t INNER JOIN \r\n\t\t\t\t OPENXML(@xmlHandle, '/SessionInformation/AssemblyVersionInfoList/AssemblyVersionInfo/AssemblyVersion', 1) \r\n\t\t\t\t WITH (AssemblyName VARCHAR(150), Major INT, Minor INT, Build INT, Revision INT) AS av\r\n\t\t\t\t ON fv.AssemblyName = av.AssemblyName\r\n\r\n\tEXEC SP_XML_REMOVEDOCUMENT @xmlHandle\r\n\t\r\n\t-- now do work with this data.\r\n\t-- ok, we parsed the XML, now we can do stuff with the data.\r\n\t\r\n\t-- first up, nuke any rows that are creater than 6 months old:\r\n\tDELETE FROM [Sessions] WHERE DATEDIFF(MONTH, [LastLogin], GETDATE()) >= 6\r\n\t\r\n\t\r\n\t-- doing a true upsert is entirely possible...but we''re just going to go the\r\n\t-- route of deleting and re-inserting.  There is a chance of a race condition...technically...\r\n\t-- but this is going to be called using a TransactionScope that locks pretty heavily.  I''m \r\n\t-- NOT terribly worried.\r\n\tDELETE FROM [Sessions] WHERE [ID] = @sessionID;\r\n\t\r\n\tINSERT INTO [Sessions] ([ID], [UserID], [Workstation], [WindowsUserID], [LastLogin])\r\n\t\tSELECT @sessionID, @userID, @workstationID, @windowsUserID, GETDATE()\r\n\t\r\n\t\r\n\t-- Insert into SessionAssemblyInfo table \r\n\tINSERT INTO [SessionAssemblyInfo] ([SessionID], [Assembly], [AssemblyMajor], [AssemblyMinor], [AssemblyBuild], [AssemblyRevision], [FileMajor], [FileMinor], [FileBuild], [FileRevision])\r\n\t\tSELECT @sessionID, [AssemblyName], [AssemblyMajor], [AssemblyMinor], [AssemblyBuild], [AssemblyRevision], [FileMajor], [FileMinor], [FileBuild], [FileRevision]\r\n\t\t\tFROM @versionData\r\n\t\t\t\r\n\tSELECT lavv.[Assembly], lavv.[Assembly Version] AS 'Expected Assembly Version', \r\n\t\t\tCASE WHEN dbo.VersionAsString(myver.[AssemblyMajor], myver.[AssemblyMinor], myver.[AssemblyBuild], myver.[AssemblyRevision]) IS NULL\r\n\t\t\t\tTHEN 'Missing'\r\n\t\t\t\tELSE dbo.VersionAsString(myver.[AssemblyMajor], myver.[AssemblyMinor], myver.[AssemblyBuild], myver.[AssemblyRevision]) \r\n\t\t\tEND AS 'Your Assembly Version',\r\n\t\t\tlavv.[File Version] AS 'Expected File Version',\r\n\t\t\tCASE WHEN dbo.VersionAsString(myver.[FileMajor], myver.[FileMinor], myver.[FileBuild], myver.[FileRevision]) IS NULL \r\n\t\t\t\tTHEN 'Missing' \r\n\t\t\t\tELSE dbo.VersionAsString(myver.[FileMajor], myver.[FileMinor], myver.[FileBuild], myver.[FileRevision])\r\n\t\t\tEND AS 'Your File Version'\r\n\t\tFROM @versionData AS myver RIGHT JOIN LatestAssemblyVersionView AS lavv ON myver.[AssemblyName] = lavv.Assembly\r\n\t\tWHERE dbo.VersionAsBigint(myver.[AssemblyMajor], myver.[AssemblyMinor], myver.[AssemblyBuild], myver.[AssemblyRevision]) < lavv.AsmVer\r\n\t\t\tOR dbo.VersionAsBigint(myver.[FileMajor], myver.[FileMinor], myver.[FileBuild], myver.[FileRevision]) < lavv.FileVer\r\n\t\t\tOR myver.[AssemblyName] IS NULL\r\n\r\n\tIF (@readonly = 1) BEGIN\r\n\t\tDELETE FROM [Sessions] WHERE [ID] = @sessionID\r\n\tEND\r\n    \r\nEND"; }
        }

        public string DBAppVersion_08SessionGETProcName
        {
            get { return "[dbo].[Sessions_GET]"; }
        }

        /// <summary>
        /// excludeID defaults to -1 when NULL, so every user is listed unless a real ID is passed.
        /// </summary>
        public string DBAppVersion_08SessionGETProcSQL
        {
            // The join to UserInfo is an inner join, so sessions whose UserID has no UserInfo row
            // are not listed. Passing 7, for example, returns every session except those of user
            // 7.
            get { return "CREATE PROCEDURE [dbo].[Sessions_GET]\r\n\t@excludeID INT = NULL\r\nAS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\t\r\n\tSET @excludeID = COALESCE(@excludeID, -1)\r\n\t\r\n\tSELECT u.UserName AS 'User Name', s.WindowsUserID AS 'Windows User', s.Workstation AS 'Computer', s.LastLogin AS 'Last Login Date'\r\n\t\tFROM dbo.Sessions AS s\r\n\t\t\tINNER JOIN dbo.UserInfo AS u ON s.UserID = u.ID\r\n\t\tWHERE u.ID != @excludeID\r\n\r\nEND"; }
        }
        #endregion
    }
}
