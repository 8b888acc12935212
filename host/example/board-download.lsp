(wire:sharp-board-prefix-download ((("镜像" . "否"))) ((("中文" . "红") ("英文代号" . "R") ("ACI色码值" . "1")) (("中文" . "蓝") ("英文代号" . "B") ("ACI色码值" . "5"))) ((("类型" . "连接器") ("编码" . "K1") ("CAD后视图" . "http://srv/files/K1.dwg"))))
all
all
