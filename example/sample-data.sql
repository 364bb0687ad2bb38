-- Sample data for the example: run on the database that db/setup.sh makes.
INSERT INTO dbo.AssetType (Id, Name) VALUES (1, 'Hardware'), (2, 'Software'), (3, 'Network');
INSERT INTO dbo.Department (Id, Name) VALUES (1, 'Sales'), (2, 'Support'), (3, 'Finance'), (4, 'Research');
INSERT INTO dbo.Location (Id, Name) VALUES (1, 'Boston'), (2, 'Austin'), (3, 'Denver');
INSERT INTO dbo.Technician (Id, Name) VALUES (1, 'Alice'), (2, 'Bob'), (3, 'Carol'), (4, 'Dave'), (5, 'Erin');
INSERT INTO dbo.SecurityRole (RoleId, Name) VALUES (1, 'Front desk');
INSERT INTO dbo.SecurityRoleMember (RoleId, PrincipalName) VALUES (1, 'jsmith');
INSERT INTO dbo.SecurityRoleDataPermission (RoleId, Field, DataName, Permission) VALUES (1, 'DepartmentInfoEntity', 'Finance', 'Deny');
