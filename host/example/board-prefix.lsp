(wire:sharp-board-prefix "<root><row><镜像>否</镜像></row><row><中文>红</中文><英文代号>R</英文代号><ACI色码值>1</ACI色码值></row><row><中文>蓝</中文><英文代号>B</英文代号><ACI色码值>5</ACI色码值></row></root>")
all
all
