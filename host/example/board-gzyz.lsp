sharp-gzyz
all
all
