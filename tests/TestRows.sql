-- The tests' own rows, added to a database made fresh from src/App_Data/Security.sql.
INSERT INTO CTmSysUser (userKey, UserId, sysClass, Userlongin) VALUES ('key-logged-out', 'client2', 'c', 2);
INSERT INTO TmNoWin (tmwinno, tmwindate, tmwinName, tmwinmemo, tmwinstart, tmwinend, CoNo)
    VALUES ('2020001', '2020-01-01', '2020001', '', '2020-01-01 00:00:00', '2020-01-01 21:30:00', '002');
