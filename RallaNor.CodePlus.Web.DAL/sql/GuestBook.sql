-- 留言本数据库：表与存储过程（存储过程按CodePlus的GenProc*格式编写）
create table dbo.GuestBookType (
	Id int identity(1,1) primary key,
	Name varchar(100) not null,
	Active bit not null default 1
)
GO
create table dbo.GuestBook (
	Id int identity(1,1) primary key,
	NickName varchar(50) null,
	Title varchar(200) not null,
	Content text not null,
	IP varchar(20) null,
	TypeId int not null,
	Datetime datetime not null default getdate(),
	Reply text null,
	ReDate datetime null,
	ReUser varchar(50) null
)
GO
------------------------------------
--
--用途：为留言添加新数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBook_Create
@NickName varchar(50),
@Title varchar(200),
@Content text,
@IP varchar(20),
@TypeId int
AS
begin tran
insert into GuestBook (NickName,Title,Content,IP,TypeId) values(@NickName,@Title,@Content,@IP,@TypeId)
if @@error!=0
	begin
		rollback
	end
else
	begin
		commit
	end
GO
------------------------------------
--
--用途：为留言更新数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBook_Update
@Id int,
@NickName varchar(50),
@Title varchar(200),
@Content text,
@IP varchar(20),
@TypeId int,
@Datetime datetime,
@Reply text,
@ReDate datetime,
@ReUser varchar(50)
AS
begin tran
update GuestBook set NickName=@NickName,Title=@Title,Content=@Content,IP=@IP,TypeId=@TypeId,Datetime=@Datetime,Reply=@Reply,ReDate=@ReDate,ReUser=@ReUser where Id=@Id
if @@error!=0
	begin
		rollback
	end
else
	begin
		commit
	end
GO
------------------------------------
--
--用途：从留言表中选择数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBook_SelectInfoById
@Id int
AS
select * from GuestBook where Id=@Id
GO
------------------------------------
--
--用途：从留言表中删除数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBook_DeleteById
@Id int
AS
begin tran
delete from GuestBook where Id=@Id
if @@error!=0
	begin
		rollback
	end
else
	begin
		commit
	end
GO
------------------------------------
--
--用途：从留言表中选择某类留言
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBook_SelectInfoByTypeId
@TypeId int
AS
select * from GuestBook where TypeId=@TypeId order by Id desc
GO
------------------------------------
--
--用途：选择最新的留言，新的在前
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBook_SelectNewest
AS
select top 10 * from GuestBook order by Datetime desc,Id desc
GO
------------------------------------
--
--用途：选择激活的留言类型
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_SelectActiveType
AS
select * from GuestBookType where Active=1 order by Id
GO
------------------------------------
--
--用途：选择所有留言类型
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_SelectInfo
AS
select * from GuestBookType order by Id
GO
------------------------------------
--
--用途：为留言类型添加新数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_Create
@Name varchar(100),
@Active bit
AS
begin tran
insert into GuestBookType (Name,Active) values(@Name,@Active)
if @@error!=0
	begin
		rollback
	end
else
	begin
		commit
	end
GO
------------------------------------
--
--用途：为留言类型更新数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_Update
@Id int,
@Name varchar(100),
@Active bit
AS
begin tran
update GuestBookType set Name=@Name,Active=@Active where Id=@Id
if @@error!=0
	begin
		rollback
	end
else
	begin
		commit
	end
GO
------------------------------------
--
--用途：从留言类型表中检查是否存在符合条件的记录。
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_CheckExistOfName
@Name varchar(100)
AS
select case when exists (select 1 from GuestBookType where Name=@Name) then 1 else 0 end
GO
------------------------------------
--
--用途：从留言类型表中删除数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_DeleteById
@Id int
AS
begin tran
delete from GuestBookType where Id=@Id
if @@error!=0
	begin
		rollback
	end
else
	begin
		commit
	end
GO
------------------------------------
--
--用途：从留言类型表中选择数据
--
-------------------------------------
CREATE PROCEDURE dbo.GuestBookType_SelectInfoById
@Id int
AS
select * from GuestBookType where Id=@Id
GO
