-- Schema of the feature-type database: the type (hidden, read-only, writable, ...) of each
-- feature id and version. It ships without rows.
CREATE TABLE FeatureType (
    FeatureId TEXT NOT NULL,
    FeatureVersion INT NOT NULL,
    Type TEXT NOT NULL,
    PRIMARY KEY (FeatureId, FeatureVersion)
);
