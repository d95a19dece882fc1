-- The SQLite file that stands in for the site's Access database (App_Data/Security.db), made from this file when it is absent.

-- Saved queries, run by name as stored procedures (as an Access file keeps its own); their parameters bind by position.
CREATE TABLE SavedQueries (QueryName TEXT PRIMARY KEY, QuerySql TEXT NOT NULL);

-- Client programs' users (CTmSysUserLogin.aspx): Userlongin 1 logged in, 2 logged out.
CREATE TABLE CTmSysUser (userKey TEXT PRIMARY KEY, UserId TEXT, sysClass TEXT, Userlongin INTEGER);
CREATE TABLE CTmSysUserLogin (SysId INTEGER PRIMARY KEY AUTOINCREMENT, UserId TEXT, UserNo TEXT, userIp TEXT, userKey TEXT,
    sysClass TEXT, Userlongin INTEGER, LoginTime TEXT);
INSERT INTO SavedQueries VALUES ('P_CTmSysUserLoginAdd',
    'INSERT INTO CTmSysUserLogin (UserId, UserNo, userIp, userKey, sysClass, Userlongin, LoginTime)
     VALUES (@aUserId, @aUserNo, @auserIp, @auserKey, @asysClass, @aUserlongin, datetime(''now''))');

-- Members who bet (Lc_Tmpl.aspx). UserLevel: 0 unlimited agent, 1 general agent, 2 shareholder, 3 agent, 4 member;
-- UserPassword holds ClsEncrypt.EncryptToNum(UserId + password, "01234567", "1"); xynd is the credit, xyndyy the
-- credit used; unpass 1: frozen; class_id is the member's place under its admins.
CREATE TABLE SystemUsers (UserId TEXT PRIMARY KEY, UserName TEXT, UserPassword TEXT, CoNo TEXT, UserLevel INTEGER,
    MoneyName TEXT, RateMoney REAL, xynd REAL, xyndyy REAL DEFAULT 0, enddate TEXT, IpAddress TEXT, unpass INTEGER DEFAULT 0,
    PercentNumA REAL, PercentNumB REAL, PercentNumC REAL, PercentNumD REAL, class_id TEXT);
CREATE VIEW V_SystemUsers AS SELECT * FROM SystemUsers;

-- Each company's current draw.
CREATE TABLE TmNoWin (SysId INTEGER PRIMARY KEY AUTOINCREMENT, tmwinno TEXT, tmwindate TEXT, tmwinName TEXT, tmwinmemo TEXT,
    tmwinstart TEXT, tmwinend TEXT, CoNo TEXT);

-- Classes of play, and their types in each company with the odds of each level (TmTypePl for levels 0 and 4, _B, _C
-- and _D for 1 to 3). TmTypeJe is the type's total when the odds were last cut; each TmTypeAutoJe more cuts them by
-- TmTypeAutoPl (SystemItemClass.Systme_AutoPl).
CREATE TABLE TmClass (TmClassId TEXT PRIMARY KEY, TmClassName TEXT);
CREATE TABLE TmType (TmTypeId INTEGER, CoNo TEXT, TmClassId TEXT, TmTypeName TEXT, TmTypeValue TEXT, TmTypeCaption TEXT,
    TmTypePl REAL, TmTypePla REAL, TmTypePl_B REAL, TmTypePla_B REAL, TmTypePl_C REAL, TmTypePla_C REAL, TmTypePl_D REAL,
    TmTypePla_D REAL, TmTypeJe REAL DEFAULT 0, TmTypeAutoJe REAL DEFAULT 0, TmTypeAutoPl REAL DEFAULT 0, PRIMARY KEY (CoNo, TmTypeId));
CREATE VIEW v_Tmtype AS SELECT * FROM TmType;

-- A member's limits in each class: most on one type in a draw (TmTypeDz), least in one bet (TmTypeDd), most on the class in a draw (TmTypeDx).
CREATE TABLE TmClassUser (UserId TEXT, TmClassId TEXT, TmTypeDz REAL, TmTypeDd REAL, TmTypeDx REAL, PRIMARY KEY (UserId, TmClassId));

-- The bets.
CREATE TABLE tmWin (sysid INTEGER PRIMARY KEY AUTOINCREMENT, tmDateNo TEXT, TmTypeId INTEGER, tmnouser INTEGER, tmno TEXT,
    TmNoValue TEXT, tmnoMemo TEXT, tmje REAL, TmTypePl REAL, TmTypePla REAL, CoNo TEXT, UserId TEXT, IpAddress TEXT,
    UserLevel INTEGER, PercentNumD REAL, PercentNumC REAL, PercentNumB REAL, PercentNumA REAL,
    ManageOver INTEGER DEFAULT 0, ManageDelete INTEGER DEFAULT 0);

-- What each member has bet on each type (Tmje), and on each class (tmje), in its company's current draw, beside its limits.
CREATE VIEW v_Tmtype_user AS
SELECT TmType.TmTypeId, TmType.TmClassId, TmType.TmTypeCaption, TmType.TmTypeName, TmClassUser.UserId,
    TmClassUser.TmTypeDz, TmClassUser.TmTypeDd,
    (SELECT ifnull(Sum(tmWin.tmje), 0) FROM tmWin
        INNER JOIN TmNoWin ON TmNoWin.CoNo = tmWin.CoNo AND TmNoWin.tmwinno = tmWin.tmDateNo
        WHERE tmWin.UserId = TmClassUser.UserId AND tmWin.CoNo = TmType.CoNo AND tmWin.TmTypeId = TmType.TmTypeId) AS Tmje
FROM SystemUsers INNER JOIN TmClassUser ON TmClassUser.UserId = SystemUsers.UserId
    INNER JOIN TmType ON TmType.CoNo = SystemUsers.CoNo AND TmType.TmClassId = TmClassUser.TmClassId;
CREATE VIEW v_TmClass_user AS
SELECT TmClassUser.UserId, TmClassUser.TmClassId, TmClass.TmClassName, TmClassUser.TmTypeDx,
    (SELECT ifnull(Sum(tmWin.tmje), 0) FROM tmWin
        INNER JOIN TmNoWin ON TmNoWin.CoNo = tmWin.CoNo AND TmNoWin.tmwinno = tmWin.tmDateNo
        INNER JOIN TmType ON TmType.CoNo = tmWin.CoNo AND TmType.TmTypeId = tmWin.TmTypeId
        WHERE tmWin.UserId = TmClassUser.UserId AND TmType.TmClassId = TmClassUser.TmClassId) AS tmje
FROM TmClassUser INNER JOIN TmClass ON TmClass.TmClassId = TmClassUser.TmClassId;

-- Sample rows: company 001 with its draw open from a day before this file was made to a year after, the 49 numbers of
-- class 01, and the member member1 (password 123456).
INSERT INTO TmNoWin (tmwinno, tmwindate, tmwinName, tmwinmemo, tmwinstart, tmwinend, CoNo)
    VALUES ('2026001', date('now'), '2026001', '', datetime('now', '-1 day'), datetime('now', '+1 year'), '001');
INSERT INTO TmClass VALUES ('01', '特码');
INSERT INTO TmType (TmTypeId, CoNo, TmClassId, TmTypeName, TmTypeValue, TmTypeCaption, TmTypePl, TmTypePla,
    TmTypePl_B, TmTypePla_B, TmTypePl_C, TmTypePla_C, TmTypePl_D, TmTypePla_D, TmTypeAutoJe, TmTypeAutoPl)
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 49)
SELECT i, '001', '01', printf('%02d', i), printf('%02d', i), printf('%02d', i), 42, 0, 41.5, 0, 41, 0, 40.5, 0, 10000, 0.5 FROM n;
INSERT INTO SystemUsers (UserId, UserName, UserPassword, CoNo, UserLevel, MoneyName, RateMoney, xynd, enddate, IpAddress,
    PercentNumA, PercentNumB, PercentNumC, PercentNumD, class_id)
    VALUES ('member1', 'member1', '070234173161001170126041186008021165033231143246', '001', 4, 'RMB', 1, 10000, '2027-12-31',
    '', 10, 0, 0, 0, '00010001');
INSERT INTO TmClassUser VALUES ('member1', '01', 2000, 10, 5000);

-- Admins (Lc_TmGet.aspx): pwd holds ClsEncrypt.EncryptToNum(AdminId + password, "01234567", "1"); an admin sees the
-- bets of the members whose class_id starts with its own; AdminLevel 0 is a top admin.
CREATE TABLE ManageAdmin (AdminId TEXT PRIMARY KEY, Adminname TEXT, pwd TEXT, CoNo TEXT, class_id TEXT, flag INTEGER,
    xynd REAL, xyndyy REAL, PercentNum REAL, unpass INTEGER DEFAULT 0, AdminLevel INTEGER, AdminHelper TEXT);
CREATE VIEW v_ManageAdmin_login AS SELECT * FROM ManageAdmin;

-- The bets with their type's class and their member's class_id; those not settled nor deleted, with the admin's share
-- (PercentNumJe) and the amount at the odds (TmTypePlJe).
CREATE VIEW v_tmwin AS
SELECT tmWin.*, TmType.TmClassId, SystemUsers.class_id FROM tmWin
    INNER JOIN TmType ON TmType.CoNo = tmWin.CoNo AND TmType.TmTypeId = tmWin.TmTypeId
    INNER JOIN SystemUsers ON SystemUsers.UserId = tmWin.UserId;
CREATE VIEW v_tmwinChipSum AS
SELECT *, tmje * PercentNumA / 10 AS PercentNumJe, tmje * TmTypePl AS TmTypePlJe FROM v_tmwin
    WHERE ManageOver = 0 AND ManageDelete = 0;

-- The twelve zodiacs (TmCaption 'tmproperty') and their numbers.
CREATE TABLE tmCombo (Tmid INTEGER PRIMARY KEY, TmCaption TEXT, TmCombo TEXT, TmNo TEXT);
INSERT INTO tmCombo VALUES (1, 'tmproperty', '鼠', '07.19.31.43.'), (2, 'tmproperty', '牛', '06.18.30.42.'),
    (3, 'tmproperty', '虎', '05.17.29.41.'), (4, 'tmproperty', '兔', '04.16.28.40.'), (5, 'tmproperty', '龙', '03.15.27.39.'),
    (6, 'tmproperty', '蛇', '02.14.26.38.'), (7, 'tmproperty', '马', '01.13.25.37.49.'), (8, 'tmproperty', '羊', '12.24.36.48.'),
    (9, 'tmproperty', '猴', '11.23.35.47.'), (10, 'tmproperty', '鸡', '10.22.34.46.'), (11, 'tmproperty', '狗', '09.21.33.45.'),
    (12, 'tmproperty', '猪', '08.20.32.44.');

-- Sample admin: admin1 (password 123456), top admin of company 001 over member1.
INSERT INTO ManageAdmin (AdminId, Adminname, pwd, CoNo, class_id, flag, xynd, xyndyy, PercentNum, AdminLevel, AdminHelper)
    VALUES ('admin1', 'admin1', '251218233111070096063202144144236082029198226062', '001', '0001', 0, 0, 0, 10, 0, '');

-- What WebGetHtmlTest.aspx fetched (or the error it met), saved by ClsAutoexeOpenWin for its game type.
CREATE TABLE AutoexeOpenWin (sysid INTEGER PRIMARY KEY AUTOINCREMENT, GameType TEXT, WinText TEXT, SaveTime TEXT);

-- The listings of Default4.aspx.
CREATE VIEW v_tmWin_small AS SELECT sysid, tmDateNo, TmClassId, TmTypeId, tmno, tmje, TmTypePl, UserId FROM v_tmwin;
CREATE VIEW V_TmWinManage AS SELECT * FROM v_tmwin WHERE ManageOver = 0 AND ManageDelete = 0;
