create table mesmt00d1 (mt_area varchar2(10), el_no varchar2(20), lot_no varchar2(20), bin_no varchar2(10), mt_qty number(12,2), mt_qty1 number(12,2));
create table mesel00h (el_no varchar2(20) primary key, el_mtyear char(1), el_mtseas char(1), el_mtmoth char(1));
create table mespb11h (bin_no varchar2(10) primary key, bn_code char(1));
create table mespb17h (mt_area varchar2(10) primary key, mt_whno varchar2(10));
create table mesmt20h (guid varchar2(40), mt_code varchar2(2), mt_date varchar2(10), mt_id varchar2(1), mt_list varchar2(20) primary key, mt_ym varchar2(6), mt_whno varchar2(10));
create table mesmt20d1 (guid varchar2(40) primary key, bin_no varchar2(10), cnl_date varchar2(10), cnl_user varchar2(20), el_no varchar2(20), lot_no varchar2(20), mt_area varchar2(10), mt_card varchar2(6), mt_list varchar2(20), mt_qty number(12,2), mt_ym varchar2(6));
