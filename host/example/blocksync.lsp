; BlockSync: start the three servers first (README), on ports 8101 (web database), 8102 (OCR), 8103 (clipboard)
(valranor:ewm "45A")
(valranor:ewm "https://example.org/wire?id=W-1")
(valranor:ewm "")
(valranor:genbarcode128 "PJJ123C")
(valranor:genbarcode128 "20261213")
(valranor:genbarcode128 "")
(valranor:getDatetimeFromJulianDate 2460019.0)
(valranor:getDatetimeFromJulianDate 2461019.75)
(valranor:getDatetimeFromJulianDate -1e9)
(valranor:writebytestofile "/tmp/wire-abc.bin" (65 66 67 10))
(valranor:writebytestofile "/tmp/wire-12.bin" (1 2))
(valranor:writebytestofile "/tmp/no-such-folder/x.bin" (1 2))
(valranor:set_webdb_table_field_by_bm "wires" "color" "str" "红" "W-1" "http://127.0.0.1:8101/webdb?data=")
(valranor:set_webdb_table_field_by_bm "wires" "drawing" "file" "host/example/blocksync.dwg" "W-2" "http://127.0.0.1:8101/webdb?data=")
(valranor:set_webdb_table_field_by_bm "wires" "color" "str" "红" "W-1")
(valranor:get_ocr_from_web "host/example/ocr.png" "code")
(valranor:get_ocr_from_web "host/example/ocr.png" "other-code")
(valranor:get_ocr_from_web "host/example/none.png" "code")
(valranor:get_clipbrd_data_from_server "127.0.0.1" 8103 "/tmp")
(valranor:get_clipbrd_data_from_server "127.0.0.1" 8103 "/tmp/no-such-folder")
(valranor:get_clipbrd_data_from_server "127.0.0.1" 8103)
sharp-sxkdy
Put
端子
sharp-sxkdy
Choose
C1
sharp-sxkdy
Put
缺少
(wire:sharp-refresh-block-define "端子" "端子新")
(wire:sharp-refresh-block-define "端子")
