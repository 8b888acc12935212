(wire:sharp-prefix "<root><item><图框内容>1</图框内容><图号>WH-001</图号></item><item><英文代号>R</英文代号><中文>红</中文><ACI色码值>1</ACI色码值></item><item><英文代号>G</英文代号><中文>绿</中文><ACI色码值>3</ACI色码值></item><item><英文代号>Y</英文代号><中文>黄</中文><ACI色码值>2</ACI色码值></item><item><英文代号>B</英文代号><中文>蓝</中文><ACI色码值>5</ACI色码值></item><item><英文代号>W</英文代号><中文>白</中文><ACI色码值>7</ACI色码值></item></root>")
all
0,-100
