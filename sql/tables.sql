-- Tables of the single-sign-on management database (SQL Server).
-- Run once into a new, empty database; batches are split by GO lines.

CREATE TABLE [dbo].[TF_User] (
    [UserNo]             NVARCHAR(50)  NULL,
    [UserID]             NVARCHAR(50)  NOT NULL PRIMARY KEY,
    [UserName]           NVARCHAR(100) NULL,
    [RTXNo]              NVARCHAR(50)  NULL,
    [Email]              NVARCHAR(200) NULL,
    [Mobil]              NVARCHAR(50)  NULL,
    [Pwd]                NVARCHAR(200) NULL,
    [Pwd2]               NVARCHAR(200) NULL,
    [PwdLastSet]         DATETIME      NULL,
    [UserAccountControl] INT           NULL,
    [PwdExpires]         DATETIME      NULL
)
GO

CREATE TABLE [dbo].[TF_Organization] (
    [OrgID]       BIGINT         NOT NULL PRIMARY KEY,
    [OrgName]     NVARCHAR(200)  NULL,
    [ParentOrgID] BIGINT         NOT NULL DEFAULT 0,
    [FullPath]    NVARCHAR(1000) NULL,
    [FullID]      NVARCHAR(1000) NULL
)
GO

CREATE TABLE [dbo].[TF_UserOrg] (
    [UserID] NVARCHAR(50) NOT NULL,
    [OrgID]  BIGINT       NOT NULL
)
GO

CREATE TABLE [dbo].[TF_Position] (
    [PositionID]   INT           NOT NULL PRIMARY KEY,
    [PositionName] NVARCHAR(100) NULL
)
GO

CREATE TABLE [dbo].[TF_UserPosition] (
    [UserID]     NVARCHAR(50) NOT NULL,
    [PositionID] INT          NOT NULL
)
GO

CREATE TABLE [dbo].[TF_Group] (
    [GroupID]   INT           NOT NULL PRIMARY KEY,
    [GroupName] NVARCHAR(100) NULL
)
GO

CREATE TABLE [dbo].[TF_UserGroup] (
    [UserID]  NVARCHAR(50) NOT NULL,
    [GroupID] INT          NOT NULL
)
GO

-- Organisations whose users a management user may administer.
CREATE TABLE [dbo].[TSA_AuthUserOrgs] (
    [UserID] NVARCHAR(50) NOT NULL,
    [OrgID]  BIGINT       NOT NULL
)
GO

CREATE TABLE [dbo].[TS_ConnectedSystem] (
    [SystemCode]          NVARCHAR(50)  NOT NULL PRIMARY KEY,
    [SystemEnName]        NVARCHAR(200) NULL,
    [SystemChName]        NVARCHAR(200) NULL,
    [ShortName]           NVARCHAR(100) NULL,
    [SystemURL]           NVARCHAR(500) NULL,
    [Display]             BIT           NULL,
    [OrderIndex]          INT           NULL,
    [IsForbidden]         BIT           NULL,
    [SystemType]          INT           NULL,
    [RootDirectory]       NVARCHAR(500) NULL,
    [DefaultSystem]       BIT           NULL,
    [WebIP]               NVARCHAR(100) NULL,
    [IsClientLogoutBySSO] BIT           NULL
)
GO

-- A grant of a system to one user, organisation, position or group; 0 and '' stand for "none".
CREATE TABLE [dbo].[TS_AuthInfo] (
    [SystemCode] NVARCHAR(50) NOT NULL,
    [OrgID]      BIGINT       NOT NULL DEFAULT 0,
    [GroupID]    INT          NOT NULL DEFAULT 0,
    [PositionID] INT          NOT NULL DEFAULT 0,
    [UserID]     NVARCHAR(50) NOT NULL DEFAULT '',
    [Enable]     BIT          NOT NULL DEFAULT 1
)
GO

CREATE TABLE [dbo].[TS_SystemCategory] (
    [SystemCategoryId]       INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CategoryNameCN]         NVARCHAR(100) NULL,
    [CategoryNameEN]         NVARCHAR(100) NULL,
    [ParentSystemCategoryId] INT           NOT NULL DEFAULT 0,
    [OrderIndex]             INT           NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[TS_SystemCategoryRel] (
    [SystemCategoryId] INT          NOT NULL,
    [SystemCode]       NVARCHAR(50) NOT NULL
)
GO

CREATE TABLE [dbo].[TF_MailServer] (
    [ServerId]      INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServerType]    INT           NOT NULL DEFAULT 0,
    [Domain]        NVARCHAR(100) NULL,
    [WebLoginUrl]   NVARCHAR(500) NULL,
    [DisplayNameCN] NVARCHAR(100) NULL,
    [DisplayNameEN] NVARCHAR(100) NULL,
    [ManageName]    NVARCHAR(100) NULL,
    [Description]   NVARCHAR(500) NULL
)
GO

CREATE TABLE [dbo].[TF_UserMail] (
    [UserID]       NVARCHAR(50)  NOT NULL,
    [Email]        NVARCHAR(200) NOT NULL,
    [IsMainMail]   BIT           NOT NULL DEFAULT 0,
    [MailServerId] INT           NOT NULL DEFAULT 0,
    [PinTag]       INT           NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[TF_UserBlock] (
    [UserID] NVARCHAR(50) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE [dbo].[TF_VerifyCodes] (
    [Id]         INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BizCode]    INT          NOT NULL,
    [UserID]     NVARCHAR(50) NOT NULL,
    [SerialNo]   NVARCHAR(50) NULL,
    [VerifyCode] NVARCHAR(50) NULL,
    [CreateTime] DATETIME     NULL,
    [ExpireTime] DATETIME     NULL,
    [ErrorCount] INT          NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[TSM_SMSVerifyCodeFail] (
    [Id]            INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserID]        NVARCHAR(50) NOT NULL,
    [CreateTime]    DATETIME     NULL,
    [EffectiveTime] DATETIME     NULL,
    [Deadline]      INT          NULL
)
GO

CREATE TABLE [dbo].[TSM_Messages] (
    [MessageID]   UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [Target]      NVARCHAR(200)    NULL,
    [Title]       NVARCHAR(200)    NULL,
    [Content]     NVARCHAR(MAX)    NULL,
    [Priority]    INT              NULL,
    [MessageType] INT              NULL,
    [CreateTime]  DATETIME         NULL,
    [TargetTime]  DATETIME         NULL,
    [SendTime]    DATETIME         NULL,
    [Status]      INT              NULL,
    [TryTimes]    INT              NULL,
    [ErrorInfo]   NVARCHAR(MAX)    NULL
)
GO

CREATE TABLE [dbo].[SMSMessage] (
    [ID]       INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Receiver] NVARCHAR(200)  NULL,
    [Message]  NVARCHAR(1000) NULL
)
GO

CREATE TABLE [dbo].[TA_Log] (
    [LogID]      UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [LogType]    INT              NOT NULL,
    [UserID]     NVARCHAR(50)     NULL,
    [LogTime]    DATETIME         NULL,
    [SystemCode] NVARCHAR(50)     NULL,
    [LoginIP]    NVARCHAR(50)     NULL,
    [AuthNum]    NVARCHAR(100)    NULL,
    [AuthToke]   NVARCHAR(500)    NULL,
    [AuthMAC]    NVARCHAR(500)    NULL,
    [Message]    NVARCHAR(MAX)    NULL
)
GO

CREATE TABLE [dbo].[TA_ActivityLog] (
    [Id]      UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [LogType] INT              NOT NULL,
    [UserID]  NVARCHAR(50)     NULL,
    [LogTime] DATETIME         NULL,
    [LoginIP] NVARCHAR(50)     NULL,
    [Message] NVARCHAR(MAX)    NULL
)
GO

CREATE TABLE [dbo].[TA_SystemSetting] (
    [ID]              INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Key2]            NVARCHAR(200) NULL,
    [DBDataSource]    NVARCHAR(200) NULL,
    [DBName]          NVARCHAR(100) NULL,
    [DBUserID]        NVARCHAR(100) NULL,
    [DBPassword]      NVARCHAR(200) NULL,
    [ADServer]        NVARCHAR(200) NULL,
    [ADDomain]        NVARCHAR(100) NULL,
    [ADDirectoryPath] NVARCHAR(500) NULL,
    [ADUserName]      NVARCHAR(100) NULL,
    [ADPassword]      NVARCHAR(200) NULL,
    [CreateDate]      DATETIME      NULL
)
GO

CREATE TABLE [dbo].[TP_AccountPolicy] (
    [ID]        INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MaxPwdAge] INT NOT NULL
)
GO

CREATE TABLE [dbo].[TP_Policy] (
    [PolicyID]    INT            NOT NULL PRIMARY KEY,
    [PolicyName]  NVARCHAR(100)  NULL,
    [DisplayName] NVARCHAR(200)  NULL,
    [PolicyRule]  NVARCHAR(1000) NULL,
    [Comment]     NVARCHAR(500)  NULL
)
GO

CREATE TABLE [dbo].[TD_DictionaryTable] (
    [ID]             INT           NOT NULL PRIMARY KEY,
    [DictionaryID]   NVARCHAR(50)  NULL,
    [DictionaryName] NVARCHAR(200) NULL,
    [DictionaryType] NVARCHAR(50)  NULL,
    [ParentID]       INT           NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[Up_KeyDatetimeSetting] (
    [ID]             INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsOpen]         BIT           NULL,
    [RunningDate]    DATETIME      NULL,
    [HourStart]      INT           NULL,
    [HourEnd]        INT           NULL,
    [RunningStaus]   INT           NULL,
    [CreateUserID]   NVARCHAR(50)  NULL,
    [CreateUserName] NVARCHAR(100) NULL,
    [CreateTime]     DATETIME      NULL
)
GO

CREATE TABLE [dbo].[UP_SystemUpgrade] (
    [VersionNo]       INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VersionContent]  NVARCHAR(MAX) NULL,
    [Flness]          INT           NOT NULL DEFAULT 0,
    [TaskType]        INT           NULL,
    [CreateTime]      DATETIME      NULL,
    [CreateUserID]    NVARCHAR(50)  NULL,
    [CreateUserName]  NVARCHAR(100) NULL,
    [IsOpen]          BIT           NULL,
    [OptionType]      INT           NULL,
    [UpTimeID]        INT           NULL,
    [SystemSettingID] INT           NULL,
    [HistoryNO]       INT           NULL
)
GO

CREATE TABLE [dbo].[UP_SystemVersionUpgrade] (
    [ID]             INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SystemCode]     NVARCHAR(50)   NULL,
    [SystemName]     NVARCHAR(200)  NULL,
    [SysURL]         NVARCHAR(500)  NULL,
    [VersionNo]      INT            NULL,
    [CompletedState] BIT            NULL,
    [Message]        NVARCHAR(MAX)  NULL,
    [OptionTime]     DATETIME       NULL,
    [RootDirectory]  NVARCHAR(500)  NULL,
    [HistoryNO]      INT            NULL
)
GO

CREATE TABLE [dbo].[UP_Attachment] (
    [AttachmentID]    UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [FileType]        INT              NULL,
    [FKTableName]     NVARCHAR(100)    NULL,
    [FKTableKeyValue] INT              NULL,
    [FilePath]        NVARCHAR(500)    NULL,
    [FileName]        NVARCHAR(200)    NULL,
    [FileSize]        INT              NULL,
    [SortNo]          INT              NULL,
    [ExtName]         NVARCHAR(20)     NULL,
    [IsDeleted]       BIT              NOT NULL DEFAULT 0,
    [CreateDate]      DATETIME         NULL,
    [CreateUserID]    NVARCHAR(50)     NULL,
    [ModifyTime]      DATETIME         NULL,
    [ModifyUserID]    NVARCHAR(50)     NULL,
    [TargetPath]      NVARCHAR(500)    NULL
)
GO

CREATE TABLE [dbo].[UP_SystemAttachmentRel] (
    [VersionNo]        INT              NOT NULL,
    [AttachmentID]     UNIQUEIDENTIFIER NOT NULL,
    [UpAttachmentType] INT              NULL
)
GO

-- Objects of a connected system that grants can name (menus, functions); paths end with '-'.
CREATE TABLE [dbo].[TS_AuthorizationObject] (
    [SystemCode] NVARCHAR(50)   NOT NULL,
    [ObjectID]   NVARCHAR(100)  NOT NULL,
    [ObjectName] NVARCHAR(200)  NULL,
    [ObjectType] NVARCHAR(50)   NULL,
    [FullPath]   NVARCHAR(1000) NULL,
    [FullID]     NVARCHAR(1000) NULL
)
GO
