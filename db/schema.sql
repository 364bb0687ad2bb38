-- BrariVan Cache database schema (PostgreSQL). Run as the database owner on an empty database.
-- Names are unquoted, so they fold to lower case as the product's SQL expects.

create schema dbo;

-- Cached reference data
create table dbo.AssetType (Id integer primary key, Name varchar(100) not null);
create table dbo.WorkOrderStatus (Id integer primary key, Name varchar(100) not null);
create table dbo.WorkOrderNoteCategory (Id integer primary key, Description varchar(200) not null, Kind integer not null);
create table dbo.Department (Id integer primary key, Name varchar(100) not null);
create table dbo.Location (Id integer primary key, Name varchar(100) not null);
create table dbo.Technician (Id integer primary key, Name varchar(100) not null);

-- Change log of the synchronizable tables (TableName upper case; I/U/D)
create table dbo.DBChangeLog (
    DBChangeLogId serial primary key,
    TableName varchar(100) not null,
    PkValue integer not null,
    InsertUpdateDeleteCode char(1) not null
);

create view dbo.vDBChangeLogPK as
    select DBChangeLogId, TableName as PkTableName, PkValue, InsertUpdateDeleteCode from dbo.DBChangeLog;

create function dbo.LogDBChange() returns trigger language plpgsql as $$
begin
    if TG_OP = 'DELETE' then
        insert into dbo.DBChangeLog (TableName, PkValue, InsertUpdateDeleteCode) values (upper(TG_TABLE_NAME), old.Id, 'D');
    else
        insert into dbo.DBChangeLog (TableName, PkValue, InsertUpdateDeleteCode) values (upper(TG_TABLE_NAME), new.Id, left(TG_OP, 1));
    end if;
    return null;
end
$$;

create trigger AssetTypeChangeLog after insert or update or delete on dbo.AssetType for each row execute function dbo.LogDBChange();
create trigger DepartmentChangeLog after insert or update or delete on dbo.Department for each row execute function dbo.LogDBChange();
create trigger LocationChangeLog after insert or update or delete on dbo.Location for each row execute function dbo.LogDBChange();
create trigger TechnicianChangeLog after insert or update or delete on dbo.Technician for each row execute function dbo.LogDBChange();

-- Security profiles
create table dbo.SecurityRole (RoleId integer primary key, Name varchar(100) not null);
create table dbo.SecurityRoleMember (
    RoleId integer not null references dbo.SecurityRole,
    PrincipalName varchar(100) not null,
    primary key (RoleId, PrincipalName)
);
create table dbo.SecurityRoleDataPermission (
    RoleId integer not null references dbo.SecurityRole,
    Field varchar(50) not null,        -- SecureDataField name
    DataName varchar(100) not null,
    Permission varchar(10) not null,   -- Allow | Deny
    primary key (RoleId, Field, DataName)
);

-- Localized labels
create table dbo.Label (LabelId integer, CultureName varchar(20), Text varchar(200), primary key (LabelId, CultureName));
