-- The table that BrandDataHandle checks and inserts into.
CREATE TABLE brand_data (
    brand nvarchar(255),
    variant nvarchar(255),
    sku nvarchar(255),
    objectid nvarchar(255),
    added_date datetime
);
