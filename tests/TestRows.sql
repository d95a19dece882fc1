-- The tests' own rows, added to a database made fresh from src/App_Data/Security.sql.
INSERT INTO CTmSysUser (userKey, UserId, sysClass, Userlongin) VALUES ('key-logged-out', 'client2', 'c', 2);
