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
