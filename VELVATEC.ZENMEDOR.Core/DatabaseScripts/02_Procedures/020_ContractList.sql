-- DBVersion: 5.0
-- The contract lists (ContractListEngine and its Estimator / Job Manager engines,
-- ContractListControl). A list has a row per contract (ProjectID 0), per project (EstimateID 0)
-- and per estimate; every row carries the contract's values the list filters on (Inactive,
-- ContractYear, ContractProjectType, Grp, ContractDesc, JALLETEC) and its own CheckedOutBy.
-- @CurrentUserID: not given = every contract; -1 = what anyone has checked out; a user's ID =
-- what that user has checked out (with the contracts above it).

CREATE PROCEDURE [dbo].[ContractList_EstimatorContracts]
	@CurrentUserID INT = NULL
AS
BEGIN
	SET NOCOUNT ON;

	SELECT c.[ID] AS ContractID, 0 AS ProjectID, 0 AS EstimateID,
		ISNULL(c.[ContractID], '') + ': ' + ISNULL(CAST(c.[Description] AS NVARCHAR(255)), '') AS [Description],
		c.[Description] AS ContractDesc, c.[ContractYear], c.[Grp],
		CAST(NULL AS VARCHAR(50)) AS ProjectType,
		(SELECT t.[Description] FROM [dbo].[Project] p2 INNER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p2.[ProjectType]
			WHERE p2.[ContractID] = c.[ID] AND p2.[ID] = (SELECT MIN(p3.[ID]) FROM [dbo].[Project] p3 WHERE p3.[ContractID] = c.[ID])) AS ContractProjectType,
		wt.[Description] AS ContractType, c.[Inactive], c.[JALLETEC],
		CAST(CASE WHEN EXISTS (SELECT * FROM [dbo].[BidProject] b WHERE b.[ContractID] = c.[ID]) THEN 1 ELSE 0 END AS BIT) AS HasBids,
		CAST(CASE WHEN EXISTS (SELECT * FROM [dbo].[Job] j WHERE j.[ContractID] = c.[ID]) THEN 1 ELSE 0 END AS BIT) AS HasJob,
		CASE WHEN c.[Server_CheckedOut] = 1 THEN u.[UserName] ELSE NULL END AS CheckedOutBy,
		CASE WHEN c.[Server_CheckedOut] = 1 THEN c.[Server_User] ELSE 0 END AS CheckedOutByID,
		c.[Server_CheckedOut] AS ContractCheckedOut, CAST(0 AS BIT) AS ProjectCheckedOut,
		CASE WHEN EXISTS (SELECT * FROM [dbo].[Estimate] e WHERE e.[ContractID] = c.[ID]) THEN 0 ELSE 1 END AS NewContract,
		bp.[GroupBy]
	FROM [dbo].[Contract] c
		LEFT OUTER JOIN [dbo].[zlkWorkType] wt ON wt.[ID] = c.[WorkType]
		LEFT OUTER JOIN [dbo].[UserInfo] u ON u.[ID] = c.[Server_User]
		LEFT OUTER JOIN [dbo].[BidProject] bp ON bp.[ContractID] = c.[ID]
	WHERE @CurrentUserID IS NULL
		OR (c.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR c.[Server_User] = @CurrentUserID))
		OR EXISTS (SELECT * FROM [dbo].[Project] p WHERE p.[ContractID] = c.[ID] AND p.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR p.[Server_User] = @CurrentUserID))
		OR EXISTS (SELECT * FROM [dbo].[Estimate] e WHERE e.[ContractID] = c.[ID] AND e.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR e.[Server_User] = @CurrentUserID))

	UNION ALL

	SELECT c.[ID], p.[ID], 0,
		p.[ProjectNumber] + ISNULL(' ' + p.[Description], ''),
		c.[Description], c.[ContractYear], c.[Grp],
		t.[Description], t.[Description],
		wt.[Description], c.[Inactive], c.[JALLETEC],
		CAST(0 AS BIT), CAST(0 AS BIT),
		CASE WHEN p.[Server_CheckedOut] = 1 THEN u.[UserName] ELSE NULL END,
		CASE WHEN p.[Server_CheckedOut] = 1 THEN p.[Server_User] ELSE 0 END,
		c.[Server_CheckedOut], p.[Server_CheckedOut],
		0, NULL
	FROM [dbo].[Project] p
		INNER JOIN [dbo].[Contract] c ON c.[ID] = p.[ContractID]
		LEFT OUTER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p.[ProjectType]
		LEFT OUTER JOIN [dbo].[zlkWorkType] wt ON wt.[ID] = c.[WorkType]
		LEFT OUTER JOIN [dbo].[UserInfo] u ON u.[ID] = p.[Server_User]
	WHERE @CurrentUserID IS NULL
		OR (p.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR p.[Server_User] = @CurrentUserID))
		OR EXISTS (SELECT * FROM [dbo].[Estimate] e WHERE e.[ContractID] = p.[ContractID] AND e.[ProjectID] = p.[ID] AND e.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR e.[Server_User] = @CurrentUserID))

	UNION ALL

	SELECT c.[ID], e.[ProjectID], e.[ID],
		ISNULL(e.[Description], ''),
		c.[Description], c.[ContractYear], c.[Grp],
		t.[Description], t.[Description],
		wt.[Description], c.[Inactive], c.[JALLETEC],
		CAST(0 AS BIT), CAST(0 AS BIT),
		CASE WHEN e.[Server_CheckedOut] = 1 THEN u.[UserName] ELSE NULL END,
		CASE WHEN e.[Server_CheckedOut] = 1 THEN e.[Server_User] ELSE 0 END,
		c.[Server_CheckedOut], p.[Server_CheckedOut],
		0, NULL
	FROM [dbo].[Estimate] e
		INNER JOIN [dbo].[Project] p ON p.[ContractID] = e.[ContractID] AND p.[ID] = e.[ProjectID]
		INNER JOIN [dbo].[Contract] c ON c.[ID] = e.[ContractID]
		LEFT OUTER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p.[ProjectType]
		LEFT OUTER JOIN [dbo].[zlkWorkType] wt ON wt.[ID] = c.[WorkType]
		LEFT OUTER JOIN [dbo].[UserInfo] u ON u.[ID] = e.[Server_User]
	WHERE @CurrentUserID IS NULL
		OR (e.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR e.[Server_User] = @CurrentUserID))

	ORDER BY ContractID, ProjectID, EstimateID
END
GO

-- The job list: a row per contract that has a job and per project of it the job does not exclude.
CREATE PROCEDURE [dbo].[ContractList_Jobs]
	@CurrentUserID INT = NULL
AS
BEGIN
	SET NOCOUNT ON;

	SELECT c.[ID] AS ContractID, 0 AS ProjectID, 0 AS EstimateID,
		ISNULL(c.[ContractID], '') + ': ' + ISNULL(CAST(c.[Description] AS NVARCHAR(255)), '') AS [Description],
		c.[Description] AS ContractDesc, c.[ContractYear], c.[Grp],
		CAST(NULL AS VARCHAR(50)) AS ProjectType,
		(SELECT t.[Description] FROM [dbo].[Project] p2 INNER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p2.[ProjectType]
			WHERE p2.[ContractID] = c.[ID] AND p2.[ID] = (SELECT MIN(p3.[ID]) FROM [dbo].[Project] p3 WHERE p3.[ContractID] = c.[ID])) AS ContractProjectType,
		wt.[Description] AS ContractType, c.[Inactive], c.[JALLETEC],
		CAST(CASE WHEN EXISTS (SELECT * FROM [dbo].[BidProject] b WHERE b.[ContractID] = c.[ID]) THEN 1 ELSE 0 END AS BIT) AS HasBids,
		CAST(1 AS BIT) AS HasJob,
		CASE WHEN j.[Server_CheckedOut] = 1 THEN u.[UserName] ELSE NULL END AS CheckedOutBy,
		CASE WHEN j.[Server_CheckedOut] = 1 THEN j.[Server_User] ELSE 0 END AS CheckedOutByID,
		j.[Server_CheckedOut] AS ContractCheckedOut, CAST(0 AS BIT) AS ProjectCheckedOut,
		0 AS NewContract, CAST(NULL AS NVARCHAR(50)) AS GroupBy
	FROM [dbo].[Job] j
		INNER JOIN [dbo].[Contract] c ON c.[ID] = j.[ContractID]
		LEFT OUTER JOIN [dbo].[zlkWorkType] wt ON wt.[ID] = c.[WorkType]
		LEFT OUTER JOIN [dbo].[UserInfo] u ON u.[ID] = j.[Server_User]
	WHERE @CurrentUserID IS NULL
		OR (j.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR j.[Server_User] = @CurrentUserID))

	UNION ALL

	SELECT c.[ID], p.[ID], 0,
		p.[ProjectNumber] + ISNULL(' ' + p.[Description], ''),
		c.[Description], c.[ContractYear], c.[Grp],
		t.[Description], t.[Description],
		wt.[Description], c.[Inactive], c.[JALLETEC],
		CAST(0 AS BIT), CAST(1 AS BIT),
		CASE WHEN j.[Server_CheckedOut] = 1 THEN u.[UserName] ELSE NULL END,
		CASE WHEN j.[Server_CheckedOut] = 1 THEN j.[Server_User] ELSE 0 END,
		j.[Server_CheckedOut], j.[Server_CheckedOut],
		0, NULL
	FROM [dbo].[Job] j
		INNER JOIN [dbo].[Contract] c ON c.[ID] = j.[ContractID]
		INNER JOIN [dbo].[Project] p ON p.[ContractID] = j.[ContractID]
		LEFT OUTER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p.[ProjectType]
		LEFT OUTER JOIN [dbo].[zlkWorkType] wt ON wt.[ID] = c.[WorkType]
		LEFT OUTER JOIN [dbo].[UserInfo] u ON u.[ID] = j.[Server_User]
	WHERE ',' + ISNULL(j.[ExcludedProjectIDs], '') + ',' NOT LIKE '%,' + CAST(p.[ID] AS VARCHAR(10)) + ',%'
		AND (@CurrentUserID IS NULL
			OR (j.[Server_CheckedOut] = 1 AND (@CurrentUserID = -1 OR j.[Server_User] = @CurrentUserID)))

	ORDER BY ContractID, ProjectID, EstimateID
END
GO

-- The choices of the list's filters, for active (@Inactive = 0) or inactive contracts.
CREATE PROCEDURE [dbo].[ContractList_ListContractYears]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT c.[ContractYear] FROM [dbo].[Contract] c
	WHERE c.[Inactive] = @Inactive
	ORDER BY c.[ContractYear] DESC
END
GO

CREATE PROCEDURE [dbo].[ContractList_ListJobYears]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT c.[ContractYear] FROM [dbo].[Contract] c INNER JOIN [dbo].[Job] j ON j.[ContractID] = c.[ID]
	WHERE c.[Inactive] = @Inactive
	ORDER BY c.[ContractYear] DESC
END
GO

CREATE PROCEDURE [dbo].[ContractList_ListGroups]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT c.[Grp] FROM [dbo].[Contract] c
	WHERE c.[Inactive] = @Inactive AND c.[Grp] IS NOT NULL AND c.[Grp] <> ''
	ORDER BY c.[Grp]
END
GO

CREATE PROCEDURE [dbo].[ContractList_ListJobGroups]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT c.[Grp] FROM [dbo].[Contract] c INNER JOIN [dbo].[Job] j ON j.[ContractID] = c.[ID]
	WHERE c.[Inactive] = @Inactive AND c.[Grp] IS NOT NULL AND c.[Grp] <> ''
	ORDER BY c.[Grp]
END
GO

CREATE PROCEDURE [dbo].[ContractList_ListProjectTypes]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT t.[Description] AS ProjectType
	FROM [dbo].[Project] p
		INNER JOIN [dbo].[Contract] c ON c.[ID] = p.[ContractID]
		INNER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p.[ProjectType]
	WHERE c.[Inactive] = @Inactive
	ORDER BY t.[Description]
END
GO

CREATE PROCEDURE [dbo].[ContractList_ListJobProjectTypes]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT t.[Description] AS ProjectType
	FROM [dbo].[Project] p
		INNER JOIN [dbo].[Contract] c ON c.[ID] = p.[ContractID]
		INNER JOIN [dbo].[Job] j ON j.[ContractID] = c.[ID]
		INNER JOIN [dbo].[zlkProjectType] t ON t.[Code] = p.[ProjectType]
	WHERE c.[Inactive] = @Inactive
	ORDER BY t.[Description]
END
GO

-- The users who have a contract, project or estimate checked out.
CREATE PROCEDURE [dbo].[ContractList_ListCheckoutUsers]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT u.[UserName]
	FROM [dbo].[UserInfo] u
	WHERE EXISTS (SELECT * FROM [dbo].[Contract] c WHERE c.[Inactive] = @Inactive AND c.[Server_CheckedOut] = 1 AND c.[Server_User] = u.[ID])
		OR EXISTS (SELECT * FROM [dbo].[Project] p INNER JOIN [dbo].[Contract] c ON c.[ID] = p.[ContractID]
			WHERE c.[Inactive] = @Inactive AND p.[Server_CheckedOut] = 1 AND p.[Server_User] = u.[ID])
		OR EXISTS (SELECT * FROM [dbo].[Estimate] e INNER JOIN [dbo].[Contract] c ON c.[ID] = e.[ContractID]
			WHERE c.[Inactive] = @Inactive AND e.[Server_CheckedOut] = 1 AND e.[Server_User] = u.[ID])
	ORDER BY u.[UserName]
END
GO

-- The users who have a job checked out.
CREATE PROCEDURE [dbo].[ContractList_ListJobCheckoutUsers]
	@Inactive BIT
AS
BEGIN
	SET NOCOUNT ON;
	SELECT DISTINCT u.[UserName]
	FROM [dbo].[UserInfo] u
		INNER JOIN [dbo].[Job] j ON j.[Server_User] = u.[ID]
		INNER JOIN [dbo].[Contract] c ON c.[ID] = j.[ContractID]
	WHERE c.[Inactive] = @Inactive AND j.[Server_CheckedOut] = 1
	ORDER BY u.[UserName]
END
GO
