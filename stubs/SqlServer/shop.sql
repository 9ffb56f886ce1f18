-- Sample database for the SQL Server stand-in: a small shop with tables, a view and descriptions.
create table dbo.Goods (
	Id int identity(1,1) primary key,
	Name varchar(50) not null,
	Price decimal(18,2) default (0),
	Stock smallint null,
	OnSale bit default 1,
	Memo text null,
	AddTime datetime default getdate()
)
GO
create table dbo.Orders (
	Id int identity(1,1) primary key,
	GoodsId int not null,
	Amount int not null,
	Buyer nvarchar(20) null
)
GO
CREATE VIEW dbo.GoodsOrders
AS
SELECT dbo.Orders.Id, dbo.Goods.Name AS GoodsName, dbo.Orders.Amount FROM dbo.Orders INNER JOIN dbo.Goods ON dbo.Orders.GoodsId = dbo.Goods.Id
GO
insert into sysproperties (id, smallid, type, name, value) values (object_id('Goods'), 1, 4, 'MS_Description', '商品编号');
insert into sysproperties (id, smallid, type, name, value) values (object_id('Goods'), 2, 4, 'MS_Description', '商品名称');
insert into sysproperties (id, smallid, type, name, value) values (object_id('Goods'), 3, 4, 'MS_Description', '价格');
insert into sysproperties (id, smallid, type, name, value) values (object_id('Orders'), 3, 4, 'MS_Description', '数量');
insert into Goods (Name, Price, Stock, Memo) values ('铅笔', 1.5, 100, '2B');
insert into Goods (Name, Price, Stock) values ('橡皮', 0.8, 50);
insert into Orders (GoodsId, Amount, Buyer) values (1, 3, '张三')
GO
