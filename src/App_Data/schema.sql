create table sy_pg(af_row_id text primary key, page_id text, pageset_id text, page_table_name text);
create table sy_pg_ctr(af_row_id text primary key, page_id text, control_id text, control_bind_id text);
create table sy_bnd(af_row_id text primary key, bind_id text, bind_table text, bind_text text, bind_value text);
create table customer(af_row_id text primary key, customer_name text, city text, category text);

insert into sy_pg values ('pg1', 'customer_pg', 'PS1', 'customer');
insert into sy_pg_ctr values ('ctr1', 'pg1', 'customer_name', 'bnd_customer');
insert into sy_pg_ctr values ('ctr2', 'pg1', 'city', '');
insert into sy_bnd values ('bnd1', 'bnd_customer', 'customer', 'customer_name', 'af_row_id');
insert into customer values ('c1', 'Alpha Traders', 'Pune', 'Retail');
insert into customer values ('c2', 'Alpine Foods', 'Mumbai', 'Wholesale');
insert into customer values ('c3', 'Altair Books', 'Pune', 'Retail');
insert into customer values ('c4', 'Bright Tools', 'Delhi', 'Wholesale');
insert into customer values ('c5', 'Cedar Homes', 'Delhi', 'Retail');
