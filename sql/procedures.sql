-- Stored procedures of the single-sign-on management database (SQL Server).
-- Run after tables.sql; batches are split by GO lines.
-- Paging: @FromItem/@ToItem and @fromRecord/@toRecord are 1-based inclusive row numbers,
-- @PageIndex 1 is the first page, and an OUTPUT count is the total before paging.
-- Grants (TS_AuthInfo): a user's own grant row is kept with Enable 1 or 0 (a 0 row denies the
-- system even when it is inherited); an organisation, position or group grant row exists only
-- while it is enabled, so the Update...ByXxxID procedures delete it when disabling.

-- Page @PageIndex of @PageSize rows: the fields of @FldName, then RowNumber; @RecordCount = all rows.
CREATE PROCEDURE [dbo].[GetRecordByPage]
    @TblName     NVARCHAR(MAX),
    @FldName     NVARCHAR(MAX),
    @SqlWhere    NVARCHAR(MAX),
    @OrderFild   NVARCHAR(1000),
    @PageIndex   INT,
    @PageSize    INT,
    @RecordCount INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @where NVARCHAR(MAX) = LTRIM(RTRIM(ISNULL(@SqlWhere, N'')));
    DECLARE @order NVARCHAR(1000) = LTRIM(RTRIM(ISNULL(@OrderFild, N'')));
    DECLARE @first NVARCHAR(MAX) = LTRIM(RTRIM(@FldName));
    DECLARE @fromRow INT;
    DECLARE @toRow INT;
    DECLARE @sql NVARCHAR(MAX);
    IF @where = N'' BEGIN SET @where = N'1=1'; END
    -- An order text that is empty or only a direction sorts by the first field.
    IF @order = N'' OR @order = N'ASC' OR @order = N'DESC'
    BEGIN
        IF CHARINDEX(N',', @first) > 0 BEGIN SET @first = LEFT(@first, CHARINDEX(N',', @first) - 1); END
        SET @order = @first + N' ' + @order;
    END
    IF @PageIndex < 1 BEGIN SET @PageIndex = 1; END
    SET @fromRow = (@PageIndex - 1) * @PageSize + 1;
    SET @toRow = @PageIndex * @PageSize;
    SET @sql = N'SELECT @cnt = COUNT(*) FROM ' + @TblName + N' WHERE (' + @where + N')';
    EXEC sp_executesql @sql, N'@cnt INT OUTPUT', @cnt = @RecordCount OUTPUT;
    SET @sql = N'SELECT * FROM (SELECT ' + @FldName + N', ROW_NUMBER() OVER (ORDER BY ' + @order
        + N') AS RowNumber FROM ' + @TblName + N' WHERE (' + @where
        + N')) AS T WHERE RowNumber BETWEEN @from AND @to ORDER BY RowNumber';
    EXEC sp_executesql @sql, N'@from INT, @to INT', @from = @fromRow, @to = @toRow;
END
GO

-- Users with their organisation and position rows (UserID, UserName, RTXNo, Email, Mobil, OrgName, PositionName), rows @FromItem..@ToItem.
CREATE PROCEDURE [dbo].[GetUsersPageByIDAndName]
    @UserID    NVARCHAR(50),
    @UserName  NVARCHAR(100),
    @FromItem  INT,
    @ToItem    INT,
    @ItemCount INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @ItemCount = COUNT(*)
    FROM TF_User u
    LEFT OUTER JOIN (SELECT x.UserID, o.OrgID, o.OrgName FROM TF_UserOrg x
        INNER JOIN TF_Organization o ON o.OrgID = x.OrgID) AS TOrg ON TOrg.UserID = u.UserID
    LEFT OUTER JOIN (SELECT x.UserID, p.PositionID, p.PositionName FROM TF_UserPosition x
        INNER JOIN TF_Position p ON p.PositionID = x.PositionID) AS TPos ON TPos.UserID = u.UserID
    WHERE (ISNULL(@UserID, N'') = N'' OR u.UserID = @UserID)
      AND (ISNULL(@UserName, N'') = N'' OR u.UserName = @UserName);

    SELECT UserID, UserName, RTXNo, Email, Mobil, OrgName, PositionName
    FROM (SELECT u.UserID, u.UserName, u.RTXNo, u.Email, u.Mobil, TOrg.OrgName, TPos.PositionName,
            ROW_NUMBER() OVER (ORDER BY u.UserID, TOrg.OrgID, TPos.PositionID) AS RowNumber
        FROM TF_User u
        LEFT OUTER JOIN (SELECT x.UserID, o.OrgID, o.OrgName FROM TF_UserOrg x
            INNER JOIN TF_Organization o ON o.OrgID = x.OrgID) AS TOrg ON TOrg.UserID = u.UserID
        LEFT OUTER JOIN (SELECT x.UserID, p.PositionID, p.PositionName FROM TF_UserPosition x
            INNER JOIN TF_Position p ON p.PositionID = x.PositionID) AS TPos ON TPos.UserID = u.UserID
        WHERE (ISNULL(@UserID, N'') = N'' OR u.UserID = @UserID)
          AND (ISNULL(@UserName, N'') = N'' OR u.UserName = @UserName)) AS T
    WHERE RowNumber BETWEEN @FromItem AND @ToItem
    ORDER BY RowNumber;
END
GO

-- As GetUsersPageByIDAndName, limited to rows whose organisation TSA_AuthUserOrgs lists for @ByUserID.
CREATE PROCEDURE [dbo].[GetUsersPageByIDAndNameAuthUser]
    @UserID    NVARCHAR(50),
    @UserName  NVARCHAR(100),
    @ByUserID  NVARCHAR(50),
    @FromItem  INT,
    @ToItem    INT,
    @ItemCount INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @ItemCount = COUNT(*)
    FROM TF_User u
    LEFT OUTER JOIN (SELECT x.UserID, o.OrgID, o.OrgName FROM TF_UserOrg x
        INNER JOIN TF_Organization o ON o.OrgID = x.OrgID) AS TOrg ON TOrg.UserID = u.UserID
    LEFT OUTER JOIN (SELECT x.UserID, p.PositionID, p.PositionName FROM TF_UserPosition x
        INNER JOIN TF_Position p ON p.PositionID = x.PositionID) AS TPos ON TPos.UserID = u.UserID
    WHERE (ISNULL(@UserID, N'') = N'' OR u.UserID = @UserID)
      AND (ISNULL(@UserName, N'') = N'' OR u.UserName = @UserName)
      AND TOrg.OrgID IN (SELECT OrgID FROM TSA_AuthUserOrgs WHERE UserID = @ByUserID);

    SELECT UserID, UserName, RTXNo, Email, Mobil, OrgName, PositionName
    FROM (SELECT u.UserID, u.UserName, u.RTXNo, u.Email, u.Mobil, TOrg.OrgName, TPos.PositionName,
            ROW_NUMBER() OVER (ORDER BY u.UserID, TOrg.OrgID, TPos.PositionID) AS RowNumber
        FROM TF_User u
        LEFT OUTER JOIN (SELECT x.UserID, o.OrgID, o.OrgName FROM TF_UserOrg x
            INNER JOIN TF_Organization o ON o.OrgID = x.OrgID) AS TOrg ON TOrg.UserID = u.UserID
        LEFT OUTER JOIN (SELECT x.UserID, p.PositionID, p.PositionName FROM TF_UserPosition x
            INNER JOIN TF_Position p ON p.PositionID = x.PositionID) AS TPos ON TPos.UserID = u.UserID
        WHERE (ISNULL(@UserID, N'') = N'' OR u.UserID = @UserID)
          AND (ISNULL(@UserName, N'') = N'' OR u.UserName = @UserName)
          AND TOrg.OrgID IN (SELECT OrgID FROM TSA_AuthUserOrgs WHERE UserID = @ByUserID)) AS T
    WHERE RowNumber BETWEEN @FromItem AND @ToItem
    ORDER BY RowNumber;
END
GO

-- Users (UserID, UserName, RTXNo, Email, Mobil, OrgName, PositionName, UserNo, PwdLastSet, UserAccountControl, PwdExpires) matching @sqlWhere, rows @FromItem..@ToItem.
CREATE PROCEDURE [dbo].[GetUsersPageBySqlWhere]
    @sqlWhere  NVARCHAR(MAX),
    @FromItem  INT,
    @ToItem    INT,
    @ItemCount INT OUTPUT
AS
BEGIN
    -- @sqlWhere sees one row per user, organisation and position, with the columns UserID, UserName,
    -- RTXNo, Email, Mobil, OrgID, OrgName, PositionID, PositionName, UserNo, PwdLastSet,
    -- UserAccountControl and PwdExpires, bare or as TUser.<column>.
    SET NOCOUNT ON;
    DECLARE @where NVARCHAR(MAX) = LTRIM(RTRIM(ISNULL(@sqlWhere, N'')));
    DECLARE @src NVARCHAR(MAX);
    DECLARE @sql NVARCHAR(MAX);
    IF @where = N'' BEGIN SET @where = N'1=1'; END
    SET @src = N'(SELECT u.UserID, u.UserName, u.RTXNo, u.Email, u.Mobil, o.OrgID, o.OrgName,
            p.PositionID, p.PositionName, u.UserNo, u.PwdLastSet, u.UserAccountControl, u.PwdExpires
        FROM TF_User u
        LEFT OUTER JOIN (SELECT x.UserID, y.OrgID, y.OrgName FROM TF_UserOrg x
            INNER JOIN TF_Organization y ON y.OrgID = x.OrgID) AS o ON o.UserID = u.UserID
        LEFT OUTER JOIN (SELECT x.UserID, y.PositionID, y.PositionName FROM TF_UserPosition x
            INNER JOIN TF_Position y ON y.PositionID = x.PositionID) AS p ON p.UserID = u.UserID) AS TUser
        WHERE (' + @where + N')';
    SET @sql = N'SELECT @cnt = COUNT(*) FROM ' + @src;
    EXEC sp_executesql @sql, N'@cnt INT OUTPUT', @cnt = @ItemCount OUTPUT;
    SET @sql = N'SELECT UserID, UserName, RTXNo, Email, Mobil, OrgName, PositionName, UserNo,
            PwdLastSet, UserAccountControl, PwdExpires
        FROM (SELECT TUser.UserID, TUser.UserName, TUser.RTXNo, TUser.Email, TUser.Mobil,
                TUser.OrgName, TUser.PositionName, TUser.UserNo, TUser.PwdLastSet,
                TUser.UserAccountControl, TUser.PwdExpires,
                ROW_NUMBER() OVER (ORDER BY TUser.UserID, TUser.OrgID, TUser.PositionID) AS RowNumber
            FROM ' + @src + N') AS T
        WHERE RowNumber BETWEEN @from AND @to ORDER BY RowNumber';
    EXEC sp_executesql @sql, N'@from INT, @to INT', @from = @FromItem, @to = @ToItem;
END
GO

-- Users of organisations matching @SqlWhere: UserID, UserName, RTXNo, Email, Mobil, OrgID, OrgName, InGroup (BIT: member of @GroupID).
CREATE PROCEDURE [dbo].[GetUserOrgList]
    @SqlWhere NVARCHAR(MAX),
    @GroupID  INT = 0
AS
BEGIN
    -- @SqlWhere sees one row per user and organisation, with the columns UserID, UserName, RTXNo,
    -- Email, Mobil, OrgID, OrgName, ParentOrgID, FullPath, FullID and InGroup, bare or as TUser.<column>.
    SET NOCOUNT ON;
    DECLARE @where NVARCHAR(MAX) = LTRIM(RTRIM(ISNULL(@SqlWhere, N'')));
    DECLARE @sql NVARCHAR(MAX);
    IF @where = N'' BEGIN SET @where = N'1=1'; END
    SET @sql = N'SELECT UserID, UserName, RTXNo, Email, Mobil, OrgID, OrgName, InGroup
        FROM (SELECT u.UserID, u.UserName, u.RTXNo, u.Email, u.Mobil, o.OrgID, o.OrgName,
                o.ParentOrgID, o.FullPath, o.FullID,
                CAST(CASE WHEN g.UserID IS NULL THEN 0 ELSE 1 END AS BIT) AS InGroup
            FROM TF_User u
            INNER JOIN TF_UserOrg x ON x.UserID = u.UserID
            INNER JOIN TF_Organization o ON o.OrgID = x.OrgID
            LEFT OUTER JOIN (SELECT UserID FROM TF_UserGroup WHERE GroupID = @GroupID
                GROUP BY UserID) AS g ON g.UserID = u.UserID) AS TUser
        WHERE (' + @where + N')
        ORDER BY OrgID, UserID';
    EXEC sp_executesql @sql, N'@GroupID INT', @GroupID = @GroupID;
END
GO

-- Users of the organisations in @OrgidList ('1,2'): UserID, UserName, RTXNo, Email, Mobil, OrgID, OrgName, SystemCode and Enable of their own grant for @SystemCode (NULL and 0 without one).
CREATE PROCEDURE [dbo].[QuerySystemUserListByOrgID]
    @SystemCode NVARCHAR(50),
    @OrgidList  NVARCHAR(MAX)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT u.UserID, u.UserName, u.RTXNo, u.Email, u.Mobil, o.OrgID, o.OrgName,
        a.SystemCode, CAST(ISNULL(a.Enable, 0) AS BIT) AS Enable
    FROM TF_User u
    INNER JOIN TF_UserOrg x ON x.UserID = u.UserID
    INNER JOIN TF_Organization o ON o.OrgID = x.OrgID
    LEFT OUTER JOIN TS_AuthInfo a ON a.UserID = u.UserID AND a.SystemCode = @SystemCode
    WHERE CHARINDEX(N',' + LTRIM(x.OrgID) + N',', N',' + REPLACE(ISNULL(@OrgidList, N''), N' ', N'') + N',') > 0
    ORDER BY o.OrgID, u.UserID;
END
GO

-- Log entries (LogID, LogType, UserID, LogTime, SystemCode, LoginIP, AuthNum, AuthToke, AuthMAC, Message), newest first, rows @FromItem..@ToItem.
CREATE PROCEDURE [dbo].[GetLogPage]
    @UserID       NVARCHAR(50),
    @LogType      INT,
    @StartLogTime DATETIME,
    @EndLogTime   DATETIME,
    @FromItem     INT,
    @ToItem       INT,
    @ItemCount    INT OUTPUT
AS
BEGIN
    -- An empty or NULL @UserID and a @LogType of 0 or below mean "any".
    SET NOCOUNT ON;
    SELECT @ItemCount = COUNT(*) FROM TA_Log
    WHERE (ISNULL(@UserID, N'') = N'' OR UserID = @UserID)
      AND (ISNULL(@LogType, 0) <= 0 OR LogType = @LogType)
      AND (@StartLogTime IS NULL OR LogTime >= @StartLogTime)
      AND (@EndLogTime IS NULL OR LogTime <= @EndLogTime);

    SELECT LogID, LogType, UserID, LogTime, SystemCode, LoginIP, AuthNum, AuthToke, AuthMAC, Message
    FROM (SELECT LogID, LogType, UserID, LogTime, SystemCode, LoginIP, AuthNum, AuthToke, AuthMAC, Message,
            ROW_NUMBER() OVER (ORDER BY LogTime DESC, LogID) AS RowNumber
        FROM TA_Log
        WHERE (ISNULL(@UserID, N'') = N'' OR UserID = @UserID)
          AND (ISNULL(@LogType, 0) <= 0 OR LogType = @LogType)
          AND (@StartLogTime IS NULL OR LogTime >= @StartLogTime)
          AND (@EndLogTime IS NULL OR LogTime <= @EndLogTime)) AS T
    WHERE RowNumber BETWEEN @FromItem AND @ToItem
    ORDER BY RowNumber;
END
GO

-- As GetLogPage, limited to entries of users in the organisations TSA_AuthUserOrgs lists for @ByUserID.
CREATE PROCEDURE [dbo].[GetLogPageAuthUser]
    @UserID       NVARCHAR(50),
    @LogType      INT,
    @StartLogTime DATETIME,
    @EndLogTime   DATETIME,
    @ByUserID     NVARCHAR(50),
    @FromItem     INT,
    @ToItem       INT,
    @ItemCount    INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @ItemCount = COUNT(*) FROM TA_Log
    WHERE (ISNULL(@UserID, N'') = N'' OR UserID = @UserID)
      AND (ISNULL(@LogType, 0) <= 0 OR LogType = @LogType)
      AND (@StartLogTime IS NULL OR LogTime >= @StartLogTime)
      AND (@EndLogTime IS NULL OR LogTime <= @EndLogTime)
      AND UserID IN (SELECT UserID FROM TF_UserOrg
          WHERE OrgID IN (SELECT OrgID FROM TSA_AuthUserOrgs WHERE UserID = @ByUserID));

    SELECT LogID, LogType, UserID, LogTime, SystemCode, LoginIP, AuthNum, AuthToke, AuthMAC, Message
    FROM (SELECT LogID, LogType, UserID, LogTime, SystemCode, LoginIP, AuthNum, AuthToke, AuthMAC, Message,
            ROW_NUMBER() OVER (ORDER BY LogTime DESC, LogID) AS RowNumber
        FROM TA_Log
        WHERE (ISNULL(@UserID, N'') = N'' OR UserID = @UserID)
          AND (ISNULL(@LogType, 0) <= 0 OR LogType = @LogType)
          AND (@StartLogTime IS NULL OR LogTime >= @StartLogTime)
          AND (@EndLogTime IS NULL OR LogTime <= @EndLogTime)
          AND UserID IN (SELECT UserID FROM TF_UserOrg
              WHERE OrgID IN (SELECT OrgID FROM TSA_AuthUserOrgs WHERE UserID = @ByUserID))) AS T
    WHERE RowNumber BETWEEN @FromItem AND @ToItem
    ORDER BY RowNumber;
END
GO

-- System settings created between @StartTime and @EndTime (all TA_SystemSetting columns in table order), newest ID first, rows @FromItem..@ToItem.
CREATE PROCEDURE [dbo].[GetSystemSettingPage]
    @StartTime DATETIME,
    @EndTime   DATETIME,
    @FromItem  INT,
    @ToItem    INT,
    @ItemCount INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @ItemCount = COUNT(*) FROM TA_SystemSetting
    WHERE (@StartTime IS NULL OR CreateDate >= @StartTime)
      AND (@EndTime IS NULL OR CreateDate <= @EndTime);

    SELECT ID, Key2, DBDataSource, DBName, DBUserID, DBPassword, ADServer, ADDomain,
        ADDirectoryPath, ADUserName, ADPassword, CreateDate
    FROM (SELECT ID, Key2, DBDataSource, DBName, DBUserID, DBPassword, ADServer, ADDomain,
            ADDirectoryPath, ADUserName, ADPassword, CreateDate,
            ROW_NUMBER() OVER (ORDER BY ID DESC) AS RowNumber
        FROM TA_SystemSetting
        WHERE (@StartTime IS NULL OR CreateDate >= @StartTime)
          AND (@EndTime IS NULL OR CreateDate <= @EndTime)) AS T
    WHERE RowNumber BETWEEN @FromItem AND @ToItem
    ORDER BY RowNumber;
END
GO

-- Upgrade tasks created between @StartTime and @EndTime (VersionNo, VersionContent, Flness, TaskType, CreateTime, CreateUserID, CreateUserName), newest first, rows @FromItem..@ToItem.
CREATE PROCEDURE [dbo].[GetUPSystemUpgradePage]
    @StartTime DATETIME,
    @EndTime   DATETIME,
    @FromItem  INT,
    @ToItem    INT,
    @ItemCount INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @ItemCount = COUNT(*) FROM UP_SystemUpgrade
    WHERE (@StartTime IS NULL OR CreateTime >= @StartTime)
      AND (@EndTime IS NULL OR CreateTime <= @EndTime);

    SELECT VersionNo, VersionContent, Flness, TaskType, CreateTime, CreateUserID, CreateUserName
    FROM (SELECT VersionNo, VersionContent, Flness, TaskType, CreateTime, CreateUserID, CreateUserName,
            ROW_NUMBER() OVER (ORDER BY VersionNo DESC) AS RowNumber
        FROM UP_SystemUpgrade
        WHERE (@StartTime IS NULL OR CreateTime >= @StartTime)
          AND (@EndTime IS NULL OR CreateTime <= @EndTime)) AS T
    WHERE RowNumber BETWEEN @FromItem AND @ToItem
    ORDER BY RowNumber;
END
GO

-- Connected systems for which the user has no grant of his own (SystemCode, SystemEnName, SystemChName, ShortName, SystemURL, Display, OrderIndex).
CREATE PROCEDURE [dbo].[GetUserNotSystemCodeByID]
    @UserID NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT s.SystemCode, s.SystemEnName, s.SystemChName, s.ShortName, s.SystemURL, s.Display, s.OrderIndex
    FROM TS_ConnectedSystem s
    WHERE s.SystemCode NOT IN (SELECT SystemCode FROM TS_AuthInfo
        WHERE UserID = @UserID AND UserID <> N'')
    ORDER BY s.OrderIndex, s.SystemCode;
END
GO

-- Systems granted (enabled) to the user's organisations, positions or groups, same columns as GetUserNotSystemCodeByID; one row per grant, so duplicates are possible.
CREATE PROCEDURE [dbo].[GetOrgGroupPositinSystemCodeByID]
    @UserID NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT s.SystemCode, s.SystemEnName, s.SystemChName, s.ShortName, s.SystemURL, s.Display, s.OrderIndex
    FROM TS_AuthInfo a
    INNER JOIN TS_ConnectedSystem s ON s.SystemCode = a.SystemCode
    WHERE a.Enable = 1
      AND (a.OrgID IN (SELECT OrgID FROM TF_UserOrg WHERE UserID = @UserID)
        OR a.PositionID IN (SELECT PositionID FROM TF_UserPosition WHERE UserID = @UserID)
        OR a.GroupID IN (SELECT GroupID FROM TF_UserGroup WHERE UserID = @UserID))
    ORDER BY s.OrderIndex, s.SystemCode;
END
GO

-- The user's own grants: the GetUserNotSystemCodeByID columns plus Enable.
CREATE PROCEDURE [dbo].[GetUserSystemCodeByID]
    @UserID NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT s.SystemCode, s.SystemEnName, s.SystemChName, s.ShortName, s.SystemURL, s.Display, s.OrderIndex, a.Enable
    FROM TS_AuthInfo a
    INNER JOIN TS_ConnectedSystem s ON s.SystemCode = a.SystemCode
    WHERE a.UserID = @UserID AND a.UserID <> N''
    ORDER BY s.OrderIndex, s.SystemCode;
END
GO

-- Grants (@Enable = 1) or withdraws (0) the system for one organisation; returns nothing.
CREATE PROCEDURE [dbo].[UpdateOrgByOrgID]
    @OrgID      BIGINT,
    @SystemCode NVARCHAR(50),
    @Enable     BIT
AS
BEGIN
    SET NOCOUNT ON;
    IF ISNULL(@OrgID, 0) = 0 BEGIN RETURN; END
    DELETE FROM TS_AuthInfo WHERE SystemCode = @SystemCode AND OrgID = @OrgID;
    IF @Enable = 1
    BEGIN
        INSERT INTO TS_AuthInfo (SystemCode, OrgID, GroupID, PositionID, UserID, Enable)
        VALUES (@SystemCode, @OrgID, 0, 0, N'', 1);
    END
END
GO

-- Grants (@Enable = 1) or withdraws (0) the system for the organisation and every organisation below it; returns nothing.
CREATE PROCEDURE [dbo].[UpdateOrgAndChildByOrgID]
    @OrgID      BIGINT,
    @SystemCode NVARCHAR(50),
    @Enable     BIT
AS
BEGIN
    SET NOCOUNT ON;
    WITH Sub AS (
        SELECT OrgID FROM TF_Organization WHERE OrgID = @OrgID
        UNION ALL
        SELECT o.OrgID FROM TF_Organization o INNER JOIN Sub s ON o.ParentOrgID = s.OrgID
    )
    DELETE FROM TS_AuthInfo WHERE SystemCode = @SystemCode AND OrgID IN (SELECT OrgID FROM Sub);
    IF @Enable = 1
    BEGIN
        WITH Sub AS (
            SELECT OrgID FROM TF_Organization WHERE OrgID = @OrgID
            UNION ALL
            SELECT o.OrgID FROM TF_Organization o INNER JOIN Sub s ON o.ParentOrgID = s.OrgID
        )
        INSERT INTO TS_AuthInfo (SystemCode, OrgID, GroupID, PositionID, UserID, Enable)
        SELECT @SystemCode, o.OrgID, 0, 0, N'', 1 FROM TF_Organization o
        WHERE o.OrgID IN (SELECT OrgID FROM Sub);
    END
END
GO

-- Organisations holding an enabled grant for @SystemCode whose name contains @OrgName (OrgID, OrgName, ParentOrgID, FullPath, FullID), rows @fromRecord..@toRecord by OrgID.
CREATE PROCEDURE [dbo].[QueryConnectedSystemOrgByOrgName]
    @OrgName    NVARCHAR(200),
    @SystemCode NVARCHAR(50),
    @fromRecord INT,
    @toRecord   INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT OrgID, OrgName, ParentOrgID, FullPath, FullID
    FROM (SELECT o.OrgID, o.OrgName, o.ParentOrgID, o.FullPath, o.FullID,
            ROW_NUMBER() OVER (ORDER BY o.OrgID) AS RowNumber
        FROM TF_Organization o
        WHERE (ISNULL(@OrgName, N'') = N'' OR CHARINDEX(@OrgName, o.OrgName) > 0)
          AND o.OrgID IN (SELECT OrgID FROM TS_AuthInfo WHERE SystemCode = @SystemCode AND Enable = 1)) AS T
    WHERE RowNumber BETWEEN @fromRecord AND @toRecord
    ORDER BY RowNumber;
END
GO

-- Count of the organisations QueryConnectedSystemOrgByOrgName pages through.
CREATE PROCEDURE [dbo].[GetCountConnectedSystemOrgByOrgName]
    @OrgName    NVARCHAR(200),
    @SystemCode NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT COUNT(*) FROM TF_Organization o
    WHERE (ISNULL(@OrgName, N'') = N'' OR CHARINDEX(@OrgName, o.OrgName) > 0)
      AND o.OrgID IN (SELECT OrgID FROM TS_AuthInfo WHERE SystemCode = @SystemCode AND Enable = 1);
END
GO

-- The organisation and its ancestors, root first (OrgID, OrgName, ParentOrgID, FullPath).
CREATE PROCEDURE [dbo].[GetParentOrgsByOrgID]
    @OrgID BIGINT
AS
BEGIN
    SET NOCOUNT ON;
    WITH Up AS (
        SELECT OrgID, ParentOrgID, 0 AS Lvl FROM TF_Organization WHERE OrgID = @OrgID
        UNION ALL
        SELECT o.OrgID, o.ParentOrgID, u.Lvl + 1 FROM TF_Organization o INNER JOIN Up u ON o.OrgID = u.ParentOrgID
    )
    SELECT o.OrgID, o.OrgName, o.ParentOrgID, o.FullPath
    FROM TF_Organization o
    INNER JOIN (SELECT OrgID, MAX(Lvl) AS Lvl FROM Up GROUP BY OrgID) AS u ON u.OrgID = o.OrgID
    ORDER BY u.Lvl DESC, o.OrgID;
END
GO

-- The user's organisations and all their ancestors, each once, root first (OrgID, OrgName, ParentOrgID, FullPath).
CREATE PROCEDURE [dbo].[GetParentOrgsByUserID]
    @UserID NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    WITH Up AS (
        SELECT OrgID, ParentOrgID, 0 AS Lvl FROM TF_Organization
        WHERE OrgID IN (SELECT OrgID FROM TF_UserOrg WHERE UserID = @UserID)
        UNION ALL
        SELECT o.OrgID, o.ParentOrgID, u.Lvl + 1 FROM TF_Organization o INNER JOIN Up u ON o.OrgID = u.ParentOrgID
    )
    SELECT o.OrgID, o.OrgName, o.ParentOrgID, o.FullPath
    FROM TF_Organization o
    INNER JOIN (SELECT OrgID, MAX(Lvl) AS Lvl FROM Up GROUP BY OrgID) AS u ON u.OrgID = o.OrgID
    ORDER BY u.Lvl DESC, o.OrgID;
END
GO

-- Count of positions whose name contains @PositionName (all when empty).
CREATE PROCEDURE [dbo].[GetCountPositionByPositionName]
    @PositionName NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT COUNT(*) FROM TF_Position p
    WHERE (ISNULL(@PositionName, N'') = N'' OR CHARINDEX(@PositionName, p.PositionName) > 0);
END
GO

-- Positions whose name contains @PositionName (PositionID, PositionName, SystemCode: non-NULL when granted, Enable), rows @fromRecord..@toRecord by PositionID.
CREATE PROCEDURE [dbo].[QueryPositionBySystemCode]
    @PositionName NVARCHAR(100),
    @SystemCode   NVARCHAR(50),
    @fromRecord   INT,
    @toRecord     INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT PositionID, PositionName, SystemCode, Enable
    FROM (SELECT p.PositionID, p.PositionName, a.SystemCode,
            CAST(CASE WHEN a.SystemCode IS NULL THEN 0 ELSE 1 END AS BIT) AS Enable,
            ROW_NUMBER() OVER (ORDER BY p.PositionID) AS RowNumber
        FROM TF_Position p
        LEFT OUTER JOIN (SELECT PositionID, SystemCode FROM TS_AuthInfo
            WHERE SystemCode = @SystemCode AND Enable = 1 AND PositionID <> 0
            GROUP BY PositionID, SystemCode) AS a ON a.PositionID = p.PositionID
        WHERE (ISNULL(@PositionName, N'') = N'' OR CHARINDEX(@PositionName, p.PositionName) > 0)) AS T
    WHERE RowNumber BETWEEN @fromRecord AND @toRecord
    ORDER BY RowNumber;
END
GO

-- Grants (@Enable = 1) or withdraws (0) the system for one position; returns nothing.
CREATE PROCEDURE [dbo].[UpdatePositionByPositionID]
    @PositionID INT,
    @SystemCode NVARCHAR(50),
    @Enable     BIT
AS
BEGIN
    SET NOCOUNT ON;
    IF ISNULL(@PositionID, 0) = 0 BEGIN RETURN; END
    DELETE FROM TS_AuthInfo WHERE SystemCode = @SystemCode AND PositionID = @PositionID;
    IF @Enable = 1
    BEGIN
        INSERT INTO TS_AuthInfo (SystemCode, OrgID, GroupID, PositionID, UserID, Enable)
        VALUES (@SystemCode, 0, 0, @PositionID, N'', 1);
    END
END
GO

-- Count of groups whose name contains @GroupName (all when empty), and, when @UserID is given, that have @UserID as a member.
CREATE PROCEDURE [dbo].[GetCountGroupByGroupName]
    @GroupName NVARCHAR(100),
    @UserID    NVARCHAR(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT COUNT(*) FROM TF_Group g
    WHERE (ISNULL(@GroupName, N'') = N'' OR CHARINDEX(@GroupName, g.GroupName) > 0)
      AND (ISNULL(@UserID, N'') = N'' OR g.GroupID IN (SELECT GroupID FROM TF_UserGroup WHERE UserID = @UserID));
END
GO

-- Groups counted by GetCountGroupByGroupName (GroupID, GroupName, SystemCode: non-NULL when granted, Enable), rows @fromRecord..@toRecord by GroupID.
CREATE PROCEDURE [dbo].[QueryGroupBySystemCode]
    @GroupName  NVARCHAR(100),
    @SystemCode NVARCHAR(50),
    @UserID     NVARCHAR(50) = NULL,
    @fromRecord INT,
    @toRecord   INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT GroupID, GroupName, SystemCode, Enable
    FROM (SELECT g.GroupID, g.GroupName, a.SystemCode,
            CAST(CASE WHEN a.SystemCode IS NULL THEN 0 ELSE 1 END AS BIT) AS Enable,
            ROW_NUMBER() OVER (ORDER BY g.GroupID) AS RowNumber
        FROM TF_Group g
        LEFT OUTER JOIN (SELECT GroupID, SystemCode FROM TS_AuthInfo
            WHERE SystemCode = @SystemCode AND Enable = 1 AND GroupID <> 0
            GROUP BY GroupID, SystemCode) AS a ON a.GroupID = g.GroupID
        WHERE (ISNULL(@GroupName, N'') = N'' OR CHARINDEX(@GroupName, g.GroupName) > 0)
          AND (ISNULL(@UserID, N'') = N'' OR g.GroupID IN (SELECT GroupID FROM TF_UserGroup WHERE UserID = @UserID))) AS T
    WHERE RowNumber BETWEEN @fromRecord AND @toRecord
    ORDER BY RowNumber;
END
GO

-- Grants (@Enable = 1) or withdraws (0) the system for one group; returns nothing.
CREATE PROCEDURE [dbo].[UpdateGroupByGroupID]
    @GroupID    INT,
    @SystemCode NVARCHAR(50),
    @Enable     BIT
AS
BEGIN
    SET NOCOUNT ON;
    IF ISNULL(@GroupID, 0) = 0 BEGIN RETURN; END
    DELETE FROM TS_AuthInfo WHERE SystemCode = @SystemCode AND GroupID = @GroupID;
    IF @Enable = 1
    BEGIN
        INSERT INTO TS_AuthInfo (SystemCode, OrgID, GroupID, PositionID, UserID, Enable)
        VALUES (@SystemCode, 0, @GroupID, 0, N'', 1);
    END
END
GO

-- Users of the organisation with their effective access to the system (UserID, UserName, OrgID, SystemCode, Enable).
CREATE PROCEDURE [dbo].[QueryUserEnabledByOrgIDANDSystemCode]
    @OrgID      BIGINT,
    @SystemCode NVARCHAR(50)
AS
BEGIN
    -- The user's own grant decides when there is one; otherwise any enabled grant of one of the
    -- user's organisations, positions or groups gives access.
    SET NOCOUNT ON;
    SELECT u.UserID, u.UserName, x.OrgID, @SystemCode AS SystemCode,
        CAST(CASE WHEN d.Enable IS NOT NULL THEN d.Enable
            WHEN EXISTS (SELECT 1 FROM TS_AuthInfo a WHERE a.SystemCode = @SystemCode AND a.Enable = 1
                AND (a.OrgID IN (SELECT OrgID FROM TF_UserOrg WHERE UserID = u.UserID)
                  OR a.PositionID IN (SELECT PositionID FROM TF_UserPosition WHERE UserID = u.UserID)
                  OR a.GroupID IN (SELECT GroupID FROM TF_UserGroup WHERE UserID = u.UserID))) THEN 1
            ELSE 0 END AS BIT) AS Enable
    FROM TF_User u
    INNER JOIN TF_UserOrg x ON x.UserID = u.UserID
    LEFT OUTER JOIN TS_AuthInfo d ON d.UserID = u.UserID AND d.SystemCode = @SystemCode
    WHERE x.OrgID = @OrgID
    ORDER BY u.UserID;
END
GO

-- Sets the user's own grant for the system to @Enable, adding it when missing; returns nothing.
CREATE PROCEDURE [dbo].[UpdateUserByUserID]
    @UserID     NVARCHAR(50),
    @SystemCode NVARCHAR(50),
    @Enable     BIT
AS
BEGIN
    SET NOCOUNT ON;
    IF ISNULL(@UserID, N'') = N'' BEGIN RETURN; END
    IF EXISTS (SELECT 1 FROM TS_AuthInfo WHERE UserID = @UserID AND SystemCode = @SystemCode)
    BEGIN
        UPDATE TS_AuthInfo SET Enable = @Enable WHERE UserID = @UserID AND SystemCode = @SystemCode;
    END
    ELSE
    BEGIN
        INSERT INTO TS_AuthInfo (SystemCode, OrgID, GroupID, PositionID, UserID, Enable)
        VALUES (@SystemCode, 0, 0, 0, @UserID, @Enable);
    END
END
GO

-- Sets the user's own grant for the system to enabled, adding it when missing; returns nothing.
CREATE PROCEDURE [dbo].[AllowAccessSystemCode]
    @UserID     NVARCHAR(50),
    @SystemCode NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    EXEC UpdateUserByUserID @UserID = @UserID, @SystemCode = @SystemCode, @Enable = 1;
END
GO

-- Sets the user's own grant for the system to disabled (a denial that overrides inherited grants), adding it when missing; returns nothing.
CREATE PROCEDURE [dbo].[NoAccessSystemCode]
    @UserID     NVARCHAR(50),
    @SystemCode NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    EXEC UpdateUserByUserID @UserID = @UserID, @SystemCode = @SystemCode, @Enable = 0;
END
GO

-- The system's objects (SystemCode, ObjectID, ObjectName, ObjectType, FullPath, FullID), rows @fromRecord..@toRecord in tree order (FullID, ObjectID).
CREATE PROCEDURE [dbo].[QuerySystemObjectBySystemCode]
    @SystemCode NVARCHAR(50),
    @fromRecord INT,
    @toRecord   INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT SystemCode, ObjectID, ObjectName, ObjectType, FullPath, FullID
    FROM (SELECT SystemCode, ObjectID, ObjectName, ObjectType, FullPath, FullID,
            ROW_NUMBER() OVER (ORDER BY FullID, ObjectID) AS RowNumber
        FROM TS_AuthorizationObject
        WHERE SystemCode = @SystemCode) AS T
    WHERE RowNumber BETWEEN @fromRecord AND @toRecord
    ORDER BY RowNumber;
END
GO

-- Count of the system's objects.
CREATE PROCEDURE [dbo].[GetCountSystemObjectBySystemCode]
    @SystemCode NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT COUNT(*) FROM TS_AuthorizationObject WHERE SystemCode = @SystemCode;
END
GO

-- Count of the group's members whose name contains @UserName (all members when empty).
CREATE PROCEDURE [dbo].[GetCountUserOfGroupByUserNameAndGroupID]
    @GroupID  INT,
    @UserName NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT COUNT(*) FROM TF_User u
    WHERE u.UserID IN (SELECT UserID FROM TF_UserGroup WHERE GroupID = @GroupID)
      AND (ISNULL(@UserName, N'') = N'' OR CHARINDEX(@UserName, u.UserName) > 0);
END
GO

-- The members GetCountUserOfGroupByUserNameAndGroupID counts (UserID, UserName), rows @fromRecord..@toRecord by UserID.
CREATE PROCEDURE [dbo].[QueryGroupUserByGroupIDAndUserName]
    @GroupID    INT,
    @UserName   NVARCHAR(100),
    @fromRecord INT,
    @toRecord   INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT UserID, UserName
    FROM (SELECT u.UserID, u.UserName, ROW_NUMBER() OVER (ORDER BY u.UserID) AS RowNumber
        FROM TF_User u
        WHERE u.UserID IN (SELECT UserID FROM TF_UserGroup WHERE GroupID = @GroupID)
          AND (ISNULL(@UserName, N'') = N'' OR CHARINDEX(@UserName, u.UserName) > 0)) AS T
    WHERE RowNumber BETWEEN @fromRecord AND @toRecord
    ORDER BY RowNumber;
END
GO

-- Deletes the connected system with its grants and category links; returns nothing.
CREATE PROCEDURE [dbo].[DeleteConnectedSystemBySystemCode]
    @SystemCode NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM TS_SystemCategoryRel WHERE SystemCode = @SystemCode;
    DELETE FROM TS_AuthInfo WHERE SystemCode = @SystemCode;
    DELETE FROM TS_ConnectedSystem WHERE SystemCode = @SystemCode;
END
GO
